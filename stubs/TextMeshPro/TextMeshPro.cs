// Stand-in for TMPro.TextMeshPro (TextMesh Pro): holds its text and colour.
namespace TMPro
{
    public class TextMeshPro : UnityEngine.UI.Graphic
    {
        public string text { get; set; } = "";
    }
}
