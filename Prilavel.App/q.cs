namespace Prilavel.App;

/// <summary>Combo öğesi: Id seçilen değer, Ad görünen metin.</summary>
#pragma warning disable CS8981 // adı çağıranlar koyuyor
public record q<TId, TAd>(TId Id, TAd Ad);
