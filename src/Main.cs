/*
 * Shows the stored campaigns in a details list and lets the user add one by URL, delete the
 * selected row or recheck them all. Each change goes through the static Manager store, and
 * LoadCampaigns then clears the list and rebuilds it from the store. Each row keeps its campaign
 * ID in Tag so that Delete can name the record. CheckClick does not reload the list itself; the
 * reload comes from the worker's FinishedChecking event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Tee_Notify_Fenvarex
{
    /// <summary>
    /// The main window: lists the stored campaigns, adds one by its page URL, deletes the selected
    /// one and rechecks them all.
    /// </summary>
    public class Main : Form
    {
        /// <summary>
        /// With MultiSelect off, at most one row is selected, so DeleteClick only needs to read
        /// SelectedItems[0].
        /// </summary>
        private readonly ListView campaignList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false };
        private readonly TextBox urlBox = new TextBox { Dock = DockStyle.Fill };
        private readonly TeeWorker worker = new TeeWorker();

        public Main()
        {
            Text = Globals.APP_NAME;
            Size = new Size(900, 400);
            // Each column is 105 pixels wide, and the column order must match the order of the
            // array built in LoadCampaigns.
            foreach (var column in new[] { "Title", "URL", "Sold", "Goal", "Tipped", "Last sale", "Last checked", "Changed" })
                campaignList.Columns.Add(column, 105);

            var bar = new Panel { Dock = DockStyle.Top, Height = 26 };
            bar.Controls.Add(urlBox);
            AddButton(bar, "Add", AddClick);
            AddButton(bar, "Delete", DeleteClick);
            // Controls added later dock first, so Check takes the right edge, Delete goes to its
            // left, then Add, and the text box fills what is left.
            AddButton(bar, "Check", CheckClick);
            // The filling list is added before the top bar, so the bar docks first and the list
            // takes only the space below it.
            Controls.Add(campaignList);
            Controls.Add(bar);

            worker.FinishedChecking += LoadCampaigns;
            Load += (sender, e) => LoadCampaigns();
        }

        private static void AddButton(Control parent, string text, EventHandler click)
        {
            var button = new Button { Text = text, Dock = DockStyle.Right };
            button.Click += click;
            parent.Controls.Add(button);
        }

        private void LoadCampaigns()
        {
            campaignList.Items.Clear();
            foreach (var camp in Manager.GetCampaigns())
            {
                // Only Total is shortened, so 1500 shows as "2K"; the other numbers, the flag and
                // the dates use plain ToString.
                var item = new ListViewItem(new[] { camp.Title, camp.URL, Globals.ShortenNums(camp.Total), camp.Target.ToString(),
                    camp.Tipped.ToString(), camp.LastSale.ToString(), camp.LastChecked.ToString(), camp.Changed.ToString() });
                item.Tag = camp.ID;
                campaignList.Items.Add(item);
            }
        }

        private void AddClick(object sender, EventArgs e)
        {
            try
            {
                // The page is read before anything is stored. If the page has no campaign data,
                // GetCampaignData throws, and Convert.ToInt32 throws on non-numeric text; either
                // way no record is added.
                var data = TeeWorker.GetCampaignData(urlBox.Text);
                // Both dates take one timestamp, so a new campaign's last sale and last check are
                // equal.
                var now = DateTime.Now;
                Manager.AddCampaign(new Manager.Campaign
                {
                    URL = urlBox.Text,
                    Title = data["title"],
                    Total = Convert.ToInt32(data["numberordered"]),
                    Target = Convert.ToInt32(data["goal"]),
                    // Only the exact text "tipped" counts as goal reached, as in RecheckAll.
                    Tipped = data["tipped"] == "tipped",
                    LastSale = now,
                    LastChecked = now
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Globals.APP_NAME);
                // Returning here skips the reload, because nothing was stored.
                return;
            }
            LoadCampaigns();
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            if (campaignList.SelectedItems.Count == 0) return;
            Manager.DeleteCampaign((int)campaignList.SelectedItems[0].Tag);
            LoadCampaigns();
        }

        private void CheckClick(object sender, EventArgs e)
        {
            try
            {
                // The rows are refreshed by the FinishedChecking handler, not here; any exception
                // from the check is shown as a message.
                worker.RecheckAll();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Globals.APP_NAME);
            }
        }
    }
}
