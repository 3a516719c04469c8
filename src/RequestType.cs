namespace TechRevitPlugins
{
    public enum RequestType
    {
        Get,
        Post
    }
}
