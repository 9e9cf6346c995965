/*
 * Shows the trusted-shop list from the app settings and lets the user filter, add, edit, delete
 * and reset those shops. All handlers change one shared settings object in place. After each
 * change they save it through StorageService, raise SettingsChanged, and then rebuild the list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TorroVel.Models;
using TorroVel.Services;

namespace TorroVel.Views
{
    public partial class TrustedShopsView : UserControl
    {
        /// <summary>
        /// Every handler reads and changes this same object, so a change made here is also seen by
        /// anyone else holding the reference.
        /// </summary>
        private AppSettings _settings;

        public event Action? SettingsChanged;

        public TrustedShopsView()
        {
            _settings = StorageService.LoadSettings();
            InitializeComponent();
            // The first fill waits for Loaded, so the named controls already exist when
            // RefreshList reads them.
            Loaded += (s, e) => RefreshList();
        }

        /// <summary>
        /// Adopts the caller's object as is, without saving it or raising SettingsChanged, so later
        /// edits here change the caller's object too.
        /// </summary>
        public void UpdateSettings(AppSettings settings)
        {
            _settings = settings;
            RefreshList();
        }

        public void RefreshList()
        {
            // The filter is trimmed and lowercased. For example, "  Foo " becomes "foo" and
            // matches any shop whose name, domain or category contains "foo" in any case.
            var filter = TxtSearchFilter.Text.Trim().ToLowerInvariant();
            var list = _settings.TrustedShops.AsEnumerable();

            if (!string.IsNullOrWhiteSpace(filter))
            {
                list = list.Where(s => s.Name.ToLowerInvariant().Contains(filter) ||
                                       s.Domain.ToLowerInvariant().Contains(filter) ||
                                       s.Category.ToLowerInvariant().Contains(filter));
            }

            // A new list is assigned on every refresh, so the control always rebinds to the
            // current contents.
            ListShops.ItemsSource = list.ToList();
            // Uses the untrimmed text, so a whitespace-only entry hides the placeholder even
            // though no filter is applied.
            TxtSearchPlaceholder.Visibility = string.IsNullOrEmpty(TxtSearchFilter.Text) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void TxtSearchFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            RefreshList();
        }

        private void ShopCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Changes nothing itself; it only saves the current state of _settings and notifies
            // listeners.
            StorageService.SaveSettings(_settings);
            SettingsChanged?.Invoke();
        }

        private void BtnAddShop_Click(object sender, RoutedEventArgs e)
        {
            // Passing null opens the dialog for a new shop; the result is added only if the dialog
            // is confirmed and returns a shop.
            var dialog = new EditShopDialog(null)
            {
                Owner = Window.GetWindow(this)
            };

            if (dialog.ShowDialog() == true && dialog.ShopResult != null)
            {
                _settings.TrustedShops.Add(dialog.ShopResult);
                StorageService.SaveSettings(_settings);
                SettingsChanged?.Invoke();
                RefreshList();
            }
        }

        private void BtnEditShop_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is TrustedShop shop)
            {
                var dialog = new EditShopDialog(shop)
                {
                    Owner = Window.GetWindow(this)
                };

                if (dialog.ShowDialog() == true && dialog.ShopResult != null)
                {
                    // Copies four fields into the existing object instead of replacing it, so its
                    // Id, IsCustom and list position stay the same.
                    shop.Name = dialog.ShopResult.Name;
                    shop.Domain = dialog.ShopResult.Domain;
                    shop.Category = dialog.ShopResult.Category;
                    shop.SearchUrlTemplate = dialog.ShopResult.SearchUrlTemplate;

                    StorageService.SaveSettings(_settings);
                    SettingsChanged?.Invoke();
                    RefreshList();
                }
            }
        }

        private void BtnDeleteShop_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is TrustedShop shop)
            {
                var result = MessageBox.Show(
                    $"「{shop.Name}」をリストから削除してもいい？",
                    "削除の確認",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Removes by Id, so every entry with that Id is dropped.
                    _settings.TrustedShops.RemoveAll(s => s.Id == shop.Id);
                    StorageService.SaveSettings(_settings);
                    SettingsChanged?.Invoke();
                    RefreshList();
                }
            }
        }

        private void BtnResetDefaults_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show(
                "公認正規ショップリストをデフォルト（25件）に戻す？\n（追加したカスタムショップは保持されます）",
                "確認",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // Only custom shops are kept and placed after the fresh defaults; any edits to
                // non-custom shops are lost.
                var customShops = _settings.TrustedShops.Where(s => s.IsCustom).ToList();
                var defaults = StorageService.GetDefaultTrustedShops();
                defaults.AddRange(customShops);
                _settings.TrustedShops = defaults;
                StorageService.SaveSettings(_settings);
                SettingsChanged?.Invoke();
                RefreshList();
            }
        }
    }
}
