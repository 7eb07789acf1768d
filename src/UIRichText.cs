using UnityEngine.UI;

/// <summary>
/// A Text that the rich-text prefabs carry; DoTweenHelper.ChineseText tweens it like any Text.
/// </summary>
public class UIRichText : Text
{
}
