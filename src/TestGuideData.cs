/// <summary>
/// Pairs a text string with a texture name, both settable after construction.
/// </summary>
internal class TestGuideData
{
    public TestGuideData(string text, string textureName)
    {
        this.text = text;
        this.textureName = textureName;
    }

    public string text { get; set; }

    public string textureName { get; set; }
}
