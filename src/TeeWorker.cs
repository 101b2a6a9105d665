/*
 * Scrapes each stored campaign's web page for its order count, goal and tipped status, and writes
 * what it finds back to the database. RecheckAll loads all campaigns through Manager and calls
 * GetCampaignData for each URL. It compares the scraped numbers with the stored ones, saves every
 * campaign it could read with ModifyCampaign, then raises FinishedChecking. GetCampaignData pulls
 * values out of a script snippet in the page with GetDataVal, and the page title with GetTitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Functions;

namespace Tee_Notify_Fenvarex
{
    class TeeWorker
    {
        public event Action FinishedChecking;
        /// <summary>
        /// Replaced by a fresh list from the database on each RecheckAll call, and afterwards it
        /// holds the campaigns with their updated values.
        /// </summary>
        public List<Manager.Campaign> CampData;

        public static Dictionary<string, string> GetCampaignData(string url)
        {
            var webdata = Functions.Functions.GetWebPageData(url);
            var customdata = "push([\"customTag\", {";
            var customdataend = "}]);";
            // The data is the text between the first customTag push marker and the next closing
            // }]);. If the opening marker is missing, start is -1 and the following IndexOf
            // throws.
            var start = webdata.IndexOf(customdata);
            var end = webdata.IndexOf(customdataend, start);
            var goodpart = webdata.Substring(start + customdata.Length, end - start - customdata.Length);
            goodpart = goodpart.Trim();
            // Splitting on commas means a value that itself contains a comma is cut in two.
            var dataparts = goodpart.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < dataparts.Count(); i++)
            {
                var val = dataparts[i];
                val = val.Trim();
                // Quotes are stripped, so an entry "goal": 50 becomes goal: 50. GetDataVal splits
                // that at the colon into a value with a leading space, which Convert.ToInt32
                // accepts.
                val = val.Replace("\"", "");
                dataparts[i] = val;
            }

            var orderdata = GetDataVal(dataparts, "numberOrdered");
            var goal = GetDataVal(dataparts, "goal");
            var tipped = GetDataVal(dataparts, "tippedStatus");

            var title = GetTitle(webdata);
            // Keeps the text before the first |, so "Shirt | Shop" gives Shirt, and a title
            // without | makes Substring throw.
            title = title.Substring(0, title.IndexOf("|")).Trim();

            var result = new Dictionary<string, string>();
            result.Add("numberordered", orderdata);
            result.Add("goal", goal);
            // Tipped is trimmed because RecheckAll compares it exactly with tipped.
            result.Add("tipped", tipped.Trim());
            result.Add("title", title);

            return result;
        }

        private static string GetTitle(string webdata)
        {
            var start = "<title>";
            var startindex = webdata.IndexOf(start);
            // Tags are matched case-sensitively, and a missing <title> leaves startindex at -1 so
            // this call throws.
            var endindex = webdata.IndexOf(@"</title>", startindex);
            var title = webdata.Substring(startindex + start.Length, endindex - startindex - start.Length);
            return title;
        }

        private static string GetDataVal(string[] datapoints, string name)
        {
            string result = "";

            foreach (var val in datapoints)
            {
                // Matches by substring, so any entry containing the name counts and the last such
                // entry wins. An entry with more than one colon is ignored, and no match yields an
                // empty string.
                if (val.Contains(name))
                {
                    var strings = val.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                    if (strings.Count() == 2)
                    {
                        result = strings[1];
                    }
                }
            }
            return result;
        }

        public List<Manager.Campaign> Changed = new List<Manager.Campaign>();
        public void RecheckAll()
        {
            CampData = Manager.GetCampaigns();
            foreach (var camp in CampData)
            {
                int total, target;
                bool tipped;
                try
                {
                    var updatedcamp = GetCampaignData(camp.URL);

                    // If numberOrdered or goal is missing, the value is "" and Convert.ToInt32 throws.
                    total = Convert.ToInt32(updatedcamp["numberordered"]);
                    // Any status other than exactly tipped, including an empty one, counts as not
                    // tipped.
                    tipped = updatedcamp["tipped"] == "tipped";
                    target = Convert.ToInt32(updatedcamp["goal"]);
                }
                catch (Exception)
                {
                    // A page that can't be read is skipped and its campaign left as it was, so the
                    // rest are still checked.
                    continue;
                }

                // Reset first so the flag reports only differences found in this check.
                camp.Changed = false;
                if (camp.Total != total)
                {
                    camp.Total = total;
                    camp.Changed = true;
                    // LastSale moves only when the order count changes, for example from a stored
                    // 10 to a scraped 12.
                    camp.LastSale = DateTime.Now;
                }

                if (camp.Tipped != tipped)
                {
                    camp.Tipped = tipped;
                    camp.Changed = true;
                }

                if (camp.Target != target)
                {
                    camp.Target = target;
                    camp.Changed = true;
                }

                camp.LastChecked = DateTime.Now;
                // Saved even when nothing changed, so LastChecked and a cleared Changed flag reach
                // the database.
                Manager.ModifyCampaign(camp);
            }

            // Raised once, after every readable campaign has been saved, on the thread that called
            // RecheckAll.
            if (FinishedChecking != null) FinishedChecking();
        }
    }
}
