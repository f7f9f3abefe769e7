/*
 * Compares the exchange protocol version read from a loaded file with the program's own. It gives
 * either a yes/no answer or a user message saying which side must update. A download version that
 * is not an integer is read as 0.
 */
using System;

namespace ValmeVan.Domain.Helpers
{
    public class VersionHelper
    {
        public static bool IsCompareExchangeVersionsOk(string downloadVersion, int exchangeVersion)
        {
            var downloadVesrionInt = 0;
            var exchangeVersionInt = exchangeVersion;

            // TryParse leaves 0 on failure, so "abc" compared with 3 counts as an older file.
            int.TryParse(downloadVersion, out downloadVesrionInt);
            bool isOk = false;

            if (downloadVesrionInt == exchangeVersionInt)
                isOk = true;

            return isOk;
        }

        public static string CompareExchangeVersions(string downloadVersion, int exchangeVersion)
        {
            var downloadVesrionInt = 0;
            var exchangeVersionInt = exchangeVersion;
            var text = "";

            int.TryParse(downloadVersion, out downloadVesrionInt);

            // Equal versions give an empty message. For example, "5" against 4 tells the user to
            // update their own program, while "3" against 4 asks whoever exported the file to
            // update and export again.
            if (downloadVesrionInt > exchangeVersionInt)
            {
                text = Environment.NewLine + "Загружаемый файл был выгружен из более новой программы по протоколу обмена " + downloadVersion + ". " + Environment.NewLine + "Для его загрузки необходимо ОБНОВИТЬ вашу программу, т.к. у вас протокол обмена еще " + exchangeVersion + "." + Environment.NewLine;
            }
            else if (downloadVesrionInt < exchangeVersionInt)
            {
                text = Environment.NewLine + "Загружаемый файл был выгружен из более старой программы по протоколу обмена " + downloadVersion + ". " + Environment.NewLine + "Необходимо ОБНОВИТЬ программу тому, кто выгрузил " + Environment.NewLine + "и повторить выгрузку из новой программы по протоколу обмена " + exchangeVersion + "." + Environment.NewLine;
            }
            return text;
        }        
    }
}
