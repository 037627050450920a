/*
 * Checks that Num.Dec reads Turkish numbers, with dot as thousands and comma as decimal separator,
 * and gives 0 for empty or unreadable text, and that Num.Para and Num.Say write them the same way.
 */
using Prilavel.App;
using Xunit;

namespace Prilavel.Tests;

/// <summary>Formların sayı girişi ve para metni (Türkçe biçim).</summary>
public class NumTests
{
    [Theory]
    [InlineData("1.250,50", 1250.50)]
    [InlineData(" 12,5 ", 12.5)]
    [InlineData("1.5", 15)]
    [InlineData("-3,25", -3.25)]
    [InlineData("", 0)]
    [InlineData("abc", 0)]
    public void Dec_TurkceSayi(string metin, double beklenen) => Assert.Equal((decimal)beklenen, Num.Dec(metin));

    [Fact]
    public void ParaVeSay_TurkceBicim()
    {
        Assert.Equal("1.250,5 ₺", Num.Para(1250.5m));
        Assert.Equal("1.234.567,89 ₺", Num.Para(1234567.891m));
        Assert.Equal("0 ₺", Num.Para(0));
        Assert.Equal("21,5", Num.Say(21.5m));
    }
}
