/// <summary>
/// Bundles a picture path, title and content localization keys, and an onClose action.
/// </summary>
public class Layout1Arg
{
    public string picPath;
    public string titleLoc;
    public string contentLoc;
    public System.Action onClose;
}
