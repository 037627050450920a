namespace Prilavel.App;

/// <summary>Combo öğesi: Id seçilen değer, Ad görünen metin.</summary>
public record Secenek<TId, TAd>(TId Id, TAd Ad);
