using System;
using System.IO;

namespace Validation.Helper_Classes
{
    public static class cCompany
    {
        /// <summary>
        /// Appends the message, with its time, to the journal beside corpBusinfo.dat when debug is on.
        /// </summary>
        public static void WriteValidateToJournal(bool debug, string message)
        {
            if (!debug)
            {
                return;
            }

            string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\DaldaRix";
            Directory.CreateDirectory(dirPath);
            File.AppendAllText(dirPath + @"\ValidateJournal.txt", DateTime.Now.ToString() + " " + message + Environment.NewLine);
        }
    }
}
