namespace Prilavel.Core;

/// <summary>Puantaj hücre durumu.</summary>
public enum PuantajDurum { Yok, Tam, Yarim, EkIs }

/// <summary>Personel rolü.</summary>
public enum Rol { TeknikOfis, Yonetim, Admin, MerkezOfis }

/// <summary>
/// Tek veri erişim sözleşmesi.
/// </summary>
public interface IDataStore
{
    // ----- kurulum / şantiye -----
    void Initialize();

    IReadOnlyList<Santiye> GetSantiyeler();
    /// <summary>
    /// May return null, so callers must handle the case where no site is marked active.
    /// </summary>
    Santiye? GetAktifSantiye();
    /// <summary>
    /// Like the other Add methods, this returns an int. The Insert helper in this layer returns the
    /// created row Id.
    /// </summary>
    int AddSantiye(Santiye s);
    void UpdateSantiye(Santiye s);
    void DeleteSantiye(int santiyeId);
    void SetAktif(int santiyeId);

    // ----- iş kalemleri (hakediş birim fiyatları) -----
    IReadOnlyList<IsKalemi> GetIsKalemleri(int santiyeId);
    int AddIsKalemi(IsKalemi x);
    void UpdateIsKalemi(IsKalemi x);
    void DeleteIsKalemi(int id);
    /// <summary>Bütün iş kalemlerini sil (Excel import yeniden kurmadan önce).</summary>
    void DeleteTumIsKalemleri(int santiyeId);

    // ----- kalfalar (hakediş verimlilik + kalfa bazlı fiyat) -----
    IReadOnlyList<Kalfa> GetKalfalar(int santiyeId);
    int AddKalfa(Kalfa k);
    void UpdateKalfa(Kalfa k);
    void DeleteKalfa(int id);
    /// <summary>Bir kalfanın iş kalemi bazlı birim fiyat istisnaları.</summary>
    IReadOnlyList<KalfaBirimFiyat> GetKalfaFiyatlar(int kalfaId);
    /// <summary>
    /// A price exception is addressed by the kalfa and work-item pair, not by its own id.
    /// DeleteKalfaFiyat uses the same pair to fall back to the default price.
    /// </summary>
    void SetKalfaFiyat(int kalfaId, int isKalemiId, decimal fiyat);
    /// <summary>Kalfa fiyat istisnasını sil (varsayılana dön).</summary>
    void DeleteKalfaFiyat(int kalfaId, int isKalemiId);

    // ----- personel -----
    IReadOnlyList<Personel> GetPersoneller(int santiyeId);
    int AddPersonel(Personel p);
    void UpdatePersonel(Personel p);
    void DeletePersonel(int id);

    // ----- puantaj -----
    IReadOnlyList<PuantajKayit> GetPuantajAy(int santiyeId, int yil, int ay);
    /// <summary>
    /// A cell is addressed by person and calendar day only; no site id is passed here, unlike the
    /// monthly reads.
    /// </summary>
    void SetPuantaj(int personelId, DateOnly tarih, PuantajDurum durum);
    /// <summary>Ustaların ay için girilmiş büyük prim gün sayıları.</summary>
    IReadOnlyList<(int PersonelId, decimal Gun)> GetPrimGunler(int santiyeId, int yil, int ay);
    /// <summary>Bir ustanın o ay büyük prim gün sayısı.</summary>
    void SetPrimGun(int personelId, int yil, int ay, decimal gun);

    // ----- imalat / ek iş fişi -----
    IReadOnlyList<Imalat> GetImalatlar(int santiyeId, int yil, int ay);
    int AddImalat(Imalat i);
    /// <summary>
    /// Production, extra-work, advance and rebar entries have only add and delete, so a correction
    /// means deleting the entry and adding it again.
    /// </summary>
    void DeleteImalat(int id);
    IReadOnlyList<EkIsFisi> GetEkIsler(int santiyeId, int yil, int ay);
    int AddEkIs(EkIsFisi e);
    void DeleteEkIs(int id);

    // ----- avans -----
    IReadOnlyList<Avans> GetAvanslar(int santiyeId, int yil, int ay);
    int AddAvans(Avans a);
    void DeleteAvans(int id);

    // ----- demir -----
    IReadOnlyList<DemirGiris> GetDemirGirisler(int santiyeId, int yil, int ay);
    int AddDemirGiris(DemirGiris g);
    void DeleteDemirGiris(int id);
    IReadOnlyList<DemirKalan> GetDemirKalanlar(int santiyeId, int yil, int ay);
    /// <summary>
    /// Holds one remaining tonnage per site, month and cap text.
    /// </summary>
    void SetDemirKalan(int santiyeId, int yil, int ay, string cap, decimal ton);
    IReadOnlyList<DemirOzet> DemirOzetHesapla(int santiyeId, int yil, int ay);

    // ----- notlar / medya -----
    IReadOnlyList<Not> GetNotlar(int santiyeId);
    int AddNot(Not n);
    void DeleteNot(int id);
    IReadOnlyList<Medya> GetMedya(int santiyeId);
    int AddMedya(Medya m);
    void DeleteMedya(int id);

    // ----- x geliri -----
    IReadOnlyList<XGelir> GetXGelirler(int santiyeId);
    /// <summary>
    /// Holds one amount per site and month, and returns no id.
    /// </summary>
    void SetXGelir(int santiyeId, int yil, int ay, decimal tutar);

    // ----- kullanıcı -----
    IReadOnlyList<Kullanici> GetKullanicilar();
    int AddKullanici(Kullanici k);
    void UpdateKullanici(Kullanici k);
    void DeleteKullanici(int id);

    // ----- hakediş modülü (yönetim) -----
    /// <summary>Şantiyede puantajı ya da kayıtları olan dönemler (yıl, ay).</summary>
    IReadOnlyList<(int Yil, int Ay)> GetDonemler(int santiyeId);
    /// <summary>Aylık ustalık hakediği.</summary>
    IReadOnlyList<HakedisOzet> HakedisHesapla(int santiyeId, int yil, int ay);
    /// <summary>Bilgi amaçlı: kalfa bazlı ek iş hakediş detayı.</summary>
    IReadOnlyList<KalfaHakedisDetay> HakedisDetayHesapla(int santiyeId, int yil, int ay);
    /// <summary>İç işçilik verimliliği.</summary>
    IReadOnlyList<VerimlilikSatir> VerimlilikHesapla(int santiyeId, int yil, int ay);
    /// <summary>Bir şantiyedeki imalatların kümülatif toplam miktarı.</summary>
    IReadOnlyDictionary<int, decimal> GetImalatToplamlari(int santiyeId);
}
