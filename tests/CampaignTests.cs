using System;
using System.IO;
using Xunit;

namespace Tee_Notify_Fenvarex.Tests
{
    /// <summary>
    /// Each test gets the shipped, empty notify.mdb in a temporary folder that XDG_CONFIG_HOME
    /// points at, where Globals.GetAppDataPath() and DBManager.GetConnection() look for it.
    /// </summary>
    public class CampaignTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own random folder and
        /// database.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public CampaignTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            // Backslashes become forward slashes so that the folder and copy calls see real
            // separators on Linux.
            var dataPath = Globals.GetAppDataPath().Replace('\\', '/');
            Directory.CreateDirectory(dataPath);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Globals.DATA_PATH, Globals.DB_FILE), Path.Combine(dataPath, Globals.DB_FILE));
        }

        /// <summary>Writes a campaign page to a file of the test's folder and returns its file:// URL.</summary>
        private string Page(string name, string body)
        {
            var file = Path.Combine(folder, name + ".html");
            // The title carries a " | Shop" suffix, and ReadsCampaignPage expects GetCampaignData
            // to return only the part before it.
            File.WriteAllText(file, "<html><head><title>" + name + " | Shop</title></head><body>" + body + "</body></html>");
            return "file://" + file;
        }

        private string Page(string name, int sold, int goal, string tipped)
        {
            // The values sit in camel-case JSON keys inside a script, while the test reads them
            // back under lower-case keys: numberOrdered becomes numberordered and tippedStatus
            // becomes tipped.
            return Page(name, "<script>_sq.push([\"customTag\", {\"numberOrdered\":\"" + sold + "\", \"goal\":\"" + goal +
                "\", \"tippedStatus\":\"" + tipped + "\"}]);</script>");
        }

        private static void AssertStored(Manager.Campaign expected, Manager.Campaign actual)
        {
            // Comparing tuples checks all eight stored fields at once and skips ID, which the
            // store assigns.
            Assert.Equal(
                (expected.URL, expected.Title, expected.Total, expected.Target, expected.Tipped, expected.LastSale, expected.LastChecked, expected.Changed),
                (actual.URL, actual.Title, actual.Total, actual.Target, actual.Tipped, actual.LastSale, actual.LastChecked, actual.Changed));
        }

        [Fact]
        public void StoresModifiesAndDeletesCampaigns()
        {
            var first = new Manager.Campaign { URL = "http://one.test/a", Title = "One", Total = 3, Target = 50, Tipped = false,
                LastSale = new DateTime(2026, 1, 2, 3, 4, 5), LastChecked = new DateTime(2026, 2, 3, 4, 5, 6), Changed = true };
            var second = new Manager.Campaign { URL = "http://two.test/b", Title = "Two", Total = 70, Target = 60, Tipped = true,
                LastSale = new DateTime(2026, 3, 4, 5, 6, 7), LastChecked = new DateTime(2026, 4, 5, 6, 7, 8), Changed = true };
            Manager.AddCampaign(first);
            Manager.AddCampaign(second);

            var stored = Manager.GetCampaigns();
            Assert.Equal(2, stored.Count);
            AssertStored(first, stored[0]);
            AssertStored(second, stored[1]);
            // GetCampaign by ID must return the same row that the list call returned.
            AssertStored(second, Manager.GetCampaign(stored[1].ID));

            var modified = stored[0];
            modified.URL = "http://three.test/c";
            modified.Title = "Three";
            modified.Total = 8;
            modified.Target = 9;
            modified.Tipped = true;
            modified.LastSale = new DateTime(2026, 5, 6, 7, 8, 9);
            modified.LastChecked = new DateTime(2026, 6, 7, 8, 9, 10);
            modified.Changed = false;
            Manager.ModifyCampaign(modified);
            AssertStored(modified, Manager.GetCampaign(modified.ID));
            // After the first campaign is modified, the second must read back unchanged, which
            // shows that the update touched only one row.
            AssertStored(second, Manager.GetCampaign(stored[1].ID));

            Manager.DeleteCampaign(stored[1].ID);
            Assert.Null(Manager.GetCampaign(stored[1].ID));
            // Assert.Single fails unless exactly one row is left and returns that row, so this
            // also proves the deleted row is gone.
            Assert.Equal(modified.ID, Assert.Single(Manager.GetCampaigns()).ID);
        }

        [Fact]
        public void ReadsCampaignPage()
        {
            var data = TeeWorker.GetCampaignData(Page("Cat Tee", 12, 50, "tipped"));
            Assert.Equal(("12", "50", "tipped", "Cat Tee"), (data["numberordered"], data["goal"], data["tipped"], data["title"]));

            // A page without the script data makes the reader throw this exception, which AddClick
            // in the main window shows as a message.
            Assert.Throws<ArgumentOutOfRangeException>(() => TeeWorker.GetCampaignData(Page("Plain", "no campaign here")));
        }

        [Fact]
        public void RecheckAllSavesAndFlagsOnlyWhatChanged()
        {
            var before = new DateTime(2026, 1, 1);
            var changing = Page("Changing", 12, 50, "not tipped");
            var steady = Page("Steady", 5, 20, "not tipped");
            // A page without the campaign data is skipped and left as it was; the rest are still checked.
            Manager.AddCampaign(new Manager.Campaign { URL = Page("Broken", "no campaign here"), Title = "Broken", Total = 1, Target = 2, LastSale = before, LastChecked = before });
            Manager.AddCampaign(new Manager.Campaign { URL = changing, Title = "Changing", Total = 12, Target = 50, LastSale = before, LastChecked = before });
            Manager.AddCampaign(new Manager.Campaign { URL = steady, Title = "Steady", Total = 5, Target = 20, LastSale = before, LastChecked = before });
            // This rewrites the Changing file at the same URL after the campaign is stored, so the
            // recheck finds new numbers for it: 12 of 50 becomes 30 of 60, now tipped.
            Page("Changing", 30, 60, "tipped");

            var worker = new TeeWorker();
            var finished = 0;
            worker.FinishedChecking += () => finished++;
            worker.RecheckAll();

            var after = Manager.GetCampaigns();
            // The broken campaign keeps its stored totals and both dates, and still reads back
            // with Changed true.
            Assert.Equal((1, 2, true, before, before), (after[0].Total, after[0].Target, after[0].Changed, after[0].LastSale, after[0].LastChecked));
            Assert.Equal((30, 60, true, true), (after[1].Total, after[1].Target, after[1].Tipped, after[1].Changed));
            Assert.True(after[1].LastSale > before);
            // The steady page matches its stored values, so only LastChecked moves and Changed
            // reads false.
            Assert.Equal((5, 20, false, false, before), (after[2].Total, after[2].Target, after[2].Tipped, after[2].Changed, after[2].LastSale));
            Assert.True(after[2].LastChecked > before);
            // One RecheckAll call raises FinishedChecking exactly once, even though one page
            // failed.
            Assert.Equal(1, finished);
        }
    }
}
