using UnityEngine;

/// <summary>
/// Marks a level whose set-up the player chooses (the stadium): its scores carry the settings.
/// </summary>
public class TFLevelConfigurable : MonoBehaviour
{
}
