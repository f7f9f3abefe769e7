using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Число прописью (для печатных форм: "5 (пять) ед.")
    /// </summary>
    public static class RusNumbers
    {
        private static readonly string[] UnitsMale = { "", "один", "два", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
        private static readonly string[] UnitsFemale = { "", "одна", "две", "три", "четыре", "пять", "шесть", "семь", "восемь", "девять" };
        private static readonly string[] Teens = { "десять", "одиннадцать", "двенадцать", "тринадцать", "четырнадцать", "пятнадцать", "шестнадцать", "семнадцать", "восемнадцать", "девятнадцать" };
        private static readonly string[] Tens = { "", "", "двадцать", "тридцать", "сорок", "пятьдесят", "шестьдесят", "семьдесят", "восемьдесят", "девяносто" };
        private static readonly string[] Hundreds = { "", "сто", "двести", "триста", "четыреста", "пятьсот", "шестьсот", "семьсот", "восемьсот", "девятьсот" };

        /// <summary>
        /// Целая часть числа прописью
        /// </summary>
        /// <param name="value">Число</param>
        /// <param name="male">Мужской род единиц (один, два), иначе женский (одна, две)</param>
        public static string RusSpelledOut(decimal value, bool male)
        {
            long n = (long)Math.Truncate(Math.Abs(value));
            if (n == 0) return "ноль";

            var words = new List<string>();
            // классы: миллиарды, миллионы, тысячи, единицы
            var classes = new[]
            {
                new { Div = 1000000000L, Female = false, Forms = new[] { "миллиард", "миллиарда", "миллиардов" } },
                new { Div = 1000000L, Female = false, Forms = new[] { "миллион", "миллиона", "миллионов" } },
                new { Div = 1000L, Female = true, Forms = new[] { "тысяча", "тысячи", "тысяч" } },
                new { Div = 1L, Female = !male, Forms = (string[])null }
            };
            foreach (var c in classes)
            {
                int part = (int)(n / c.Div % 1000);
                if (part == 0) continue;
                AddTriad(words, part, c.Female);
                if (c.Forms != null) words.Add(c.Forms[FormIndex(part)]);
            }
            string result = string.Join(" ", words);
            return value < 0 ? "минус " + result : result;
        }

        private static void AddTriad(List<string> words, int part, bool female)
        {
            if (part / 100 > 0) words.Add(Hundreds[part / 100]);
            int rest = part % 100;
            if (rest >= 10 && rest < 20)
            {
                words.Add(Teens[rest - 10]);
                return;
            }
            if (rest / 10 > 1) words.Add(Tens[rest / 10]);
            if (rest % 10 > 0) words.Add(female ? UnitsFemale[rest % 10] : UnitsMale[rest % 10]);
        }

        private static int FormIndex(int part)
        {
            int rest = part % 100;
            if (rest >= 11 && rest <= 19) return 2;
            switch (rest % 10)
            {
                case 1: return 0;
                case 2:
                case 3:
                case 4: return 1;
                default: return 2;
            }
        }
    }
}
