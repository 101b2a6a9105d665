/*
 * Stores campaigns in the notify table and reads them back, mapping each row to the nested
 * Campaign class. Every method opens its own connection through DBManager.GetConnection() and
 * disposes it before returning, so calls share no connection or transaction. Writes go through the
 * parameterised DBManager.ExecuteNonQuery. Reads use an OleDbDataReader and the private row mapper
 * GetCampaign(reader).
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Tee_Notify_Fenvarex
{
    class Manager
    {
        public static void AddCampaign(Campaign campaign)
        {
            // The ID column isn't written, so the database supplies it and the passed campaign's
            // ID stays as it was, while Changed is always stored as true for a new row.
            string query = "INSERT INTO notify(URL, Title, Total, Target, Tipped, LastSale, Lastchecked, Changed) " +
                "VALUES (@url, @title, @Total, @Target, @Tipped, @LastSale, @Lastchecked, @changed)";

            using (var cnn = DBManager.GetConnection())
            {
                // Entries follow the placeholder order in the query because binding is positional,
                // so a key spelled total still fills @Total.
                DBManager.ExecuteNonQuery(cnn, query, new Dictionary<string, object>() 
                {
                    {"url", campaign.URL},
                    {"title", campaign.Title},
                    {"total", campaign.Total},
                    {"target", campaign.Target},
                    {"tipped", campaign.Tipped},
                    {"lastsale", campaign.LastSale},
                    {"lastchecked", campaign.LastChecked},
                    {"changed", true}
                });
            }
        }

        public static void ModifyCampaign(Campaign campaign)
        {
            // Overwrites every stored field of the row whose ID matches, and an ID with no row
            // updates nothing and raises no error.
            string query = "UPDATE notify SET URl=@url, Title=@title, Total=@total, Target=@target, Tipped=@tipped, " +
                "Lastsale = @lastsale, Lastchecked=@lastchecked, Changed = @changed WHERE ID=@id";

            using (var cnn = DBManager.GetConnection())
            {
                // The ID entry comes last so it lines up with the WHERE placeholder.
                DBManager.ExecuteNonQuery(cnn, query, new Dictionary<string, object>()
                {
                    {"url", campaign.URL},
                    {"title", campaign.Title},
                    {"total", campaign.Total},
                    {"target", campaign.Target},
                    {"tipped", campaign.Tipped},
                    {"lastsale", campaign.LastSale},
                    {"lastchecked", campaign.LastChecked},
                    {"changed", campaign.Changed},
                    {"ID", campaign.ID}
                });
            }
        }

        public static List<Campaign> GetCampaigns()
        {
            string query = "SELECT * FROM notify";
            List<Campaign> result = new List<Campaign>();

            using (var cnn = DBManager.GetConnection())
            {
                var cmd = new OleDbCommand(query, cnn);
                using (var reader = cmd.ExecuteReader())
                {
                    // An empty table leaves the list empty rather than null.
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result.Add(GetCampaign(reader));
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps the row the reader is currently on without advancing it. Lookups such as url and
        /// tipped rely on the reader falling back to a case-insensitive column match, and a NULL in
        /// any converted column makes Convert throw.
        /// </summary>
        private static Campaign GetCampaign(OleDbDataReader reader)
        {
            var campaign = new Campaign();
            campaign.ID = Convert.ToInt32(reader["ID"]);
            campaign.URL = reader["url"].ToString();
            campaign.LastChecked = Convert.ToDateTime(reader["LastChecked"]);
            campaign.LastSale = Convert.ToDateTime(reader["LastSale"]);
            campaign.Target = Convert.ToInt32(reader["Target"]);
            campaign.Tipped = Convert.ToBoolean(reader["tipped"]);
            campaign.Title = reader["Title"].ToString();
            campaign.Total = Convert.ToInt32(reader["total"]);
            campaign.Changed = Convert.ToBoolean(reader["changed"]);
            return campaign;
        }

        public static Campaign GetCampaign(int campaignid)
        {
            // The integer ID is concatenated into the SQL rather than bound. The method returns
            // the first matching row, or null if none matches.
            string query = "SELECT * FROM notify WHERE ID=" + campaignid.ToString();
            using (var cnn = DBManager.GetConnection())
            {
                var cmd = new OleDbCommand(query, cnn);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        reader.Read();
                        return GetCampaign(reader);
                    }
                    return null;
                }
            }
        }

        public static void DeleteCampaign(int campaignid)
        {
            // An empty dictionary binds no parameters, and an ID with no row deletes nothing.
            string query = "DELETE FROM notify WHERE id=" + campaignid;

            using (var cnn = DBManager.GetConnection())
            {
                DBManager.ExecuteNonQuery(cnn, query, new Dictionary<string, object>());
            }
        }

        /// <summary>
        /// One row of the notify table. Total holds the ordered count and Target the goal read from
        /// the campaign page. LastSale is the time Total was last seen to change, and Changed says
        /// whether the latest check found any difference.
        /// </summary>
        public class Campaign
        {
            public int ID { get; set; }
            public string URL { get; set; }
            public string Title { get; set; }
            public int Total { get; set; }
            public int Target { get; set; }
            public bool Tipped { get; set; }
            public DateTime LastSale { get; set; }
            public DateTime LastChecked { get; set; }
            public bool Changed { get; set; }
        }
    }
}
