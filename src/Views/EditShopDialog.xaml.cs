/*
 * A modal form that collects a shop's name, domain, category and search template and, on a valid
 * save, hands back a new custom shop through ShopResult.
 */
using System.Windows;
using TorroVel.Models;

namespace TorroVel.Views
{
    public partial class EditShopDialog : Window
    {
        public TrustedShop? ShopResult { get; private set; }

        /// <summary>
        /// A null shop opens a blank add form; otherwise the fields are prefilled from it, but the
        /// passed shop itself is never changed.
        /// </summary>
        public EditShopDialog(TrustedShop? shop)
        {
            InitializeComponent();
            Title = shop == null ? "ショップを追加" : "ショップを編集";

            if (shop != null)
            {
                TxtName.Text = shop.Name;
                TxtDomain.Text = shop.Domain;
                TxtCategory.Text = shop.Category;
                TxtSearchUrlTemplate.Text = shop.SearchUrlTemplate;
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TxtName.Text) || string.IsNullOrWhiteSpace(TxtDomain.Text))
            {
                MessageBox.Show("ショップ名とドメインを入力してください。", "入力エラー",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A shop from this dialog is custom, so a reset to the defaults keeps it.
            ShopResult = new TrustedShop
            {
                Name = TxtName.Text.Trim(),
                Domain = TxtDomain.Text.Trim(),
                Category = TxtCategory.Text.Trim(),
                SearchUrlTemplate = TxtSearchUrlTemplate.Text.Trim(),
                IsEnabled = true,
                IsCustom = true
            };
            // Closes a dialog opened with ShowDialog so that it returns true; the result always
            // carries a new Id, even when an existing shop was edited.
            DialogResult = true;
        }
    }
}
