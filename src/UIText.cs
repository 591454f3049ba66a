using UnityEngine.UI;

/// <summary>
/// A Text of the game's UI.
/// </summary>
public class UIText : Text
{
}
