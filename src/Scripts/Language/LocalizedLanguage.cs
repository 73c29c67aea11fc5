/*
 * Keeps one lazily created LocalizedLanguage and a language setting shared by the whole process,
 * defaulting to simplified Chinese. The language lives in a static field, so every instance reads
 * and writes the same value. Strings come from DataCenter tables: message codes are cast to
 * integer row ids, and free text is normalized into a lookup key.
 */
using System;

public class LocalizedLanguage
{
    private static LocalizedLanguage self;
    private static eLocalizedLanguage language = eLocalizedLanguage.eSimpleChinese;

    public static LocalizedLanguage Self
    {
        get
        {
            // The first access creates the instance, and after Destroy the next access builds a
            // new one.
            if (self == null)
                Instance();

            return self;
        }
    }

    public eLocalizedLanguage mLanguage
    {
        get
        {
            return language;
        }
        set
        {
            language = value;
        }
    }

    public static void Instance()
    {
        if (self == null)
        {
            self = new LocalizedLanguage();
        }
    }

    public static void Destroy()
    {
        self = null;
    }

    public string GetStrString(eUIMessageCode eType)
    {
        int Id = (int)eType;
        string strContent = (string)DataCenter.mStringList.GetData(Id, "DESCRIBE");
        return strContent;
    }

    /// <summary>
    /// 通过DataCenter.mTranslateChineseCode将源字符串转换为翻译字符串. 
    /// 以的源字符串为KEY
    /// </summary>
    public string TranslateChineseCode(string containChineseCode)
    {
        // The key must match the table's form: ASCII commas become full-width commas and real
        // newlines become a literal backslash-n, so "a,b" plus newline plus "c" is looked up as
        // "a，b\nc".
        string key = containChineseCode.Replace(",", "，");
        key = key.Replace("\n", "\\n");
        string translateStr = (string)DataCenter.mTranslateChineseCode.GetData(key, "TRANSLATION_STR");
        // A missing or empty translation returns the caller's original, unnormalized text.
        if (string.IsNullOrEmpty(translateStr))
            return containChineseCode;

        // Turns escaped newlines in the stored translation back into real line breaks.
        translateStr = translateStr.Replace("\\n", "\n");

        return translateStr;
    }
}
