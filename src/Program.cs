using System;
using System.IO;
using System.Windows.Forms;

namespace Tee_Notify_Fenvarex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // DBManager opens notify.mdb in the per-user data folder; a first start copies the
            // shipped, empty one there. An existing one is kept.
            var db = Globals.GetAppDataPath() + @"\" + Globals.DB_FILE;
            if (!File.Exists(db))
            {
                Directory.CreateDirectory(Globals.GetAppDataPath());
                File.Copy(Path.Combine(Globals.GetAppDir(Globals.DATA_PATH), Globals.DB_FILE), db);
            }

            Application.EnableVisualStyles();
            Globals.Main = new Main();
            Application.Run(Globals.Main);
        }
    }
}
