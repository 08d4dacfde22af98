using UnityEngine;

// The click sound of a button.
public class ButtonSFX : MonoBehaviour
{
    public void OnClick()
    {
        if (Global.isSFX)
            Global.SFX.PlayOneShot(SoundManager.audioResource[46]);
    }
}
