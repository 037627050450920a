/*
 * Shows a view whose only content is the title passed to the constructor.
 */
using System.Windows.Controls;

namespace Prilavel.App.Views;

public partial class PlaceholderView : UserControl
{
    public PlaceholderView(string title)
    {
        InitializeComponent();
        TitleText.Text = title;
    }
}
