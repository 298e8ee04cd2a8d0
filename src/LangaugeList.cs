// The languages the big config offers, set by the splash screen.
public static class LangaugeList
{
    public static ConfigBig.Languages langaugeList;
    public static string defaultLang;
}
