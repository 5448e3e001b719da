/*
 * Entry point that runs the game loop and turns any exception that escapes it into a crash report.
 * Go sets up the globals, the options and the screen manager, pushes the load screen, and then
 * feeds the measured frame time to ScreenManager.Update until the window closes. Main catches
 * whatever Go throws, closes the window, writes the report to the first free crashNNNN.txt in the
 * settings directory and offers to email it. Disposing the game kills the process, so all crash
 * handling has to finish inside the using block.
 */
using System;
using System.IO;
using SFML.Window;
using SFML.Graphics;

namespace bounty1
{
    class Game1 : IDisposable
    {
        private ScreenManager screenManager;
        static void Main(string[] args)
        {            
            using (Game1 game1 = new Game1())
            {
                try
                {
                    game1.Go(args);
                }
                catch (Exception e)
                {
                    string exception = "\"" + e.ToString() + "\"";

                    // A fullscreen window would cover the dialog and keep its input.
                    if (game1.screenManager != null && game1.screenManager.App != null)
                        game1.screenManager.App.Close();

                    string filepath = string.Empty;
                    // Tries crash0000 up to crash16383, since "D4" pads the number to four digits,
                    // and stops at the first name that does not exist yet.
                    for (int i = 0; i < 16384; ++i)
                    {
                        string id = i.ToString("D4");
                        filepath = Path.Combine(StorageManager.GetSettingsDirectory(), string.Format("crash{0}.txt", id));
                        if (File.Exists(filepath) == false)
                            break;
                    }
                    if (string.IsNullOrEmpty(filepath) == false)
                        Helpers.WriteTextFile(exception, filepath);

                    if (System.Windows.Forms.MessageBox.Show(Localization.Get("gametitle") + " has encountered a catastrophic error:\n\n" + exception + "\n\n\nSend this crash report to TeltavelGames.com?",
                        Localization.Get("gametitle") + " Catastrophic Error", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        string subject = string.Format("[{0} crash]", Localization.Get("gametitle"));
                        // The confirmation box appears only when SendEmail reports success; after
                        // either outcome Main leaves the using block and Dispose ends the process.
                        if (Helpers.SendEmail(subject, exception, null))
                        {
                            System.Windows.Forms.MessageBox.Show("Message has been sent to TeltavelGames.com.\n\n" + Localization.Get("gametitle") + " will now shut down.", "Message sent");
                        }
                    }
                }
            }
        }

        public void Go(string[] args)
        {
            Helpers.WriteLog("Starting game.",true);

            string mod = string.Empty;
            Helpers.ParseCommandline(args, "-mod", out mod);

            Globals.Initialize();
            Globals.optionsData = StorageManager.LoadOptions();
            screenManager = new ScreenManager(args);
			screenManager.AddScreen(new LoadScreen());
            // A -mod argument puts that mod's full path after "base" in Globals.contentFolders.
            if (!string.IsNullOrEmpty(mod))
                Globals.contentFolders = new[] { "base", StorageManager.GetModFullPath(mod) };


            long thenTime = 0;
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();
            while (screenManager.App.IsOpen())
            {
                // Elapsed time is the whole milliseconds since the previous pass, e.g. readings of
                // 1000 then 1016 give 16; the first pass measures from zero.
                int elapsedTime = (int)(stopWatch.ElapsedMilliseconds - thenTime);
                thenTime = stopWatch.ElapsedMilliseconds;

                screenManager.Update(elapsedTime);
            }
        }

        public void Dispose()
        {
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }


    } // end of class Game1
}
