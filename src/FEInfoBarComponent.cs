/// <summary>
/// Carries one public width value and has no behaviour of its own.
/// </summary>
public class FEInfoBarComponent : UnityEngine.MonoBehaviour
{
    public float width;
}
