/*
 * Returns the given text unchanged; the language argument is not read.
 */
using Core;
using I2.Loc;
using hyjiacan.py4n;
using Unidecode.NET;

public static class WordUtil
{
    public static string GetRomanization(string text, LanguageSO sourceLanguage)
    {
        return text;
    }
}
