namespace Database.Enums
{
    /// <summary>
    /// What a text row (TblLanguage) is used as.
    /// </summary>
    public enum EnumLanguageContentType
    {
        Label,
        Link,
        Title
    }

    public enum EnumLinkBehavior
    {
        NewWindow,
        SameWindow
    }

    public enum EnumLinkTypes
    {
        Shareing
    }

    public enum EnumContentState
    {
        PreparingInVideoPortal,
        Ready
    }

    public enum EnumVideoType
    {
    }
}
