// Plain stand-in for the Unity engine: UnityEngine.UI.Text (the host prints its text with each frame's drawing).
namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}
