/*
 * Drives a day-end cash reconciliation screen. It loads a day's figures from the reconciliation
 * service and recomputes the cash difference and status text whenever an input changes. Relay
 * commands save the day, delete it, or refill expenses through the same service. Changing Tarih
 * reloads the day unless _otomatikYuklemeKapali is set. That flag is raised during a load and
 * while YukleAsync resets the date, so those date changes do not start overlapping loads, and a
 * date picked mid-load is fetched once the current load ends.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using EczaneKasaTakip.Common;
using EczaneKasaTakip.Services;
using EczaneKasaTakip.Models;

namespace EczaneKasaTakip.ViewModels
{
    public partial class MutabakatViewModel : ObservableObject, IYuklenebilir
    {
        private readonly IMutabakatServisi _mutabakat;
        private readonly IDialogServisi _dialog;

        [ObservableProperty] private DateTime _tarih = DateTime.Today;
        [ObservableProperty] private decimal _sayilanNakit;
        [ObservableProperty] private decimal _acilisNakdi;
        [ObservableProperty] private decimal _devredenNakit;
        [ObservableProperty] private decimal _krediKarti;
        [ObservableProperty] private decimal _eft;
        [ObservableProperty] private decimal _otomasyonTutari;
        [ObservableProperty] private decimal _giderler;
        [ObservableProperty] private decimal _veresiye;
        [ObservableProperty] private string _aciklama;
        [ObservableProperty] private bool _nobetci;
        /// <summary>
        /// KasaFarki, Durum and DurumMetni are outputs written only by HesaplaFark.
        /// </summary>
        [ObservableProperty] private decimal _kasaFarki;
        [ObservableProperty] private MutabakatDurumu _durum;
        [ObservableProperty] private string _durumMetni = "Kasa Denk";
        [ObservableProperty] private bool _kayitVar;
        [ObservableProperty] private bool _yukleniyor;
        /// <summary>
        /// When true, OnTarihChanged skips its automatic reload.
        /// </summary>
        private bool _otomatikYuklemeKapali;

        public MutabakatViewModel(IMutabakatServisi mutabakat, IDialogServisi dialog)
        {
            _mutabakat = mutabakat;
            _dialog = dialog;
        }

        /// <summary>
        /// A computed property, so OnKayitVarChanged must raise its change notification by hand.
        /// </summary>
        public string KaydetEtiketi => KayitVar ? "Mutabakatı Güncelle" : "Mutabakatı Kaydet";

        public async Task YukleAsync()
        {
            // Resets a stale date to today with the handler suppressed, so the explicit load below
            // is the only one started here.
            if (Tarih.Date != DateTime.Today)
            {
                _otomatikYuklemeKapali = true;
                Tarih = DateTime.Today;
                _otomatikYuklemeKapali = false;
            }
            await VeriYukleAsync();
        }

        private async Task VeriYukleAsync()
        {
            Yukleniyor = true;
            // While this flag is set, a date change does not start another load; this load then
            // loads the new day itself once it is done.
            _otomatikYuklemeKapali = true;
            // Captured before the await so a date changed during the load can be detected
            // afterwards.
            var tarih = Tarih;
            try
            {
                var veri = await _mutabakat.GunHazirlaAsync(Tarih);
                // An Id of 0 is treated as a day that has no stored record yet.
                KayitVar = veri.Id != 0;
                SayilanNakit = veri.SayilanNakit;
                AcilisNakdi = veri.AcilisNakdi;
                DevredenNakit = veri.DevredenNakit;
                KrediKarti = veri.KrediKarti;
                Eft = veri.Eft;
                OtomasyonTutari = veri.OtomasyonTutari;
                Giderler = veri.Giderler;
                Veresiye = veri.Veresiye;
                Aciklama = veri.Aciklama;
                Nobetci = veri.Nobetci;
            }
            catch (Exception ex)
            {
                _dialog.Hata($"Mutabakat verisi yüklenirken bir hata oluştu:\n{ex.Message}", "Hata");
            }
            finally
            {
                _otomatikYuklemeKapali = false;
                HesaplaFark();
                Yukleniyor = false;
            }
            // A date picked during the load did not trigger its own reload, so it is fetched here,
            // recursively until the date stops changing.
            if (Tarih != tarih) await VeriYukleAsync();
        }

        /// <summary>
        /// Fire-and-forget; the service error is caught and shown inside VeriYukleAsync.
        /// </summary>
        partial void OnTarihChanged(DateTime value) { if (!_otomatikYuklemeKapali) _ = VeriYukleAsync(); }

        partial void OnSayilanNakitChanged(decimal value) => HesaplaFark();
        partial void OnAcilisNakdiChanged(decimal value) => HesaplaFark();
        partial void OnKrediKartiChanged(decimal value) => HesaplaFark();
        partial void OnEftChanged(decimal value) => HesaplaFark();
        partial void OnOtomasyonTutariChanged(decimal value) => HesaplaFark();
        partial void OnGiderlerChanged(decimal value) => HesaplaFark();
        partial void OnVeresiyeChanged(decimal value) => HesaplaFark();
        partial void OnKayitVarChanged(bool value) => OnPropertyChanged(nameof(KaydetEtiketi));

        /// <summary>
        /// Example: automation 1000, counted 700, opening 200, card 300, EFT 100, expenses 50,
        /// credit sales 0 gives 1000 − 500 − 300 − 100 − 50 − 0 = 50. That is positive, so the
        /// status is Eksik. DevredenNakit does not enter this sum.
        /// </summary>
        private void HesaplaFark()
        {
            KasaFarki = OtomasyonTutari - (SayilanNakit - AcilisNakdi) - KrediKarti - Eft - Giderler - Veresiye;

            // Differences under 0.005 in absolute value count as balanced, so rounding residue
            // such as 0.004 shows as Denk.
            if (Math.Abs(KasaFarki) < 0.005m)
            {
                Durum = MutabakatDurumu.Denk;
                DurumMetni = "Kasa Denk";
            }
            else if (KasaFarki > 0)
            {
                Durum = MutabakatDurumu.Eksik;
                // C2 formats with the current culture's currency symbol and two decimals.
                DurumMetni = $"Kasa Eksiği: {KasaFarki:C2}";
            }
            else
            {
                Durum = MutabakatDurumu.Fazla;
                DurumMetni = $"Kasa Fazlası: {Math.Abs(KasaFarki):C2}";
            }
        }

        [RelayCommand]
        private async Task OtomatikDoldurAsync()
        {
            // Replaces the typed expense total with the day's recorded expenses; OnGiderlerChanged
            // then recomputes the difference.
            Giderler = await _mutabakat.GunlukGiderToplamiAsync(Tarih);
            _dialog.Bilgi("Gider toplamı o günün masraf kayıtlarından güncellendi.", "Bilgi");
        }

        [RelayCommand]
        private async Task SilAsync()
        {
            if (!KayitVar) return;

            if (!_dialog.Onayla($"{Tarih:dd.MM.yyyy} tarihli mutabakat kaydı silinecek. " +
                                "Onaylıyor musunuz?", "Kaydı Sil"))
                return;

            await _mutabakat.SilAsync(Tarih);
            _dialog.Bilgi("Mutabakat kaydı silindi.", "Bilgi");
            // Reloads so the fields and KayitVar reflect what the service prepares for the
            // now-empty day.
            await VeriYukleAsync();
        }

        [RelayCommand]
        private async Task KaydetAsync()
        {
            try
            {
                var m = new GunSonuMutabakat
                {
                    Tarih = Tarih.Date,
                    SayilanNakit = SayilanNakit,
                    AcilisNakdi = AcilisNakdi,
                    DevredenNakit = DevredenNakit,
                    KrediKarti = KrediKarti,
                    Eft = Eft,
                    OtomasyonTutari = OtomasyonTutari,
                    Giderler = Giderler,
                    Veresiye = Veresiye,
                    Aciklama = Aciklama,
                    Nobetci = Nobetci
                };

                await _mutabakat.KaydetAsync(m);
                // Flips the button label to the update text via OnKayitVarChanged.
                KayitVar = true;
                _dialog.Bilgi("Gün sonu mutabakatı başarıyla kaydedildi.", "Bilgi");
            }
            catch (IsKuraliHatasi ex)
            {
                _dialog.Uyari(ex.Message, "Uyarı");
            }
        }
    }
}
