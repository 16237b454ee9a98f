/*
 * Names the kinds of documentation link the demo can refer to.
 */
namespace MaterialDesignDemo.Domain
{
    public enum DocumentationLinkType
    {
        WikiLink,
        LANNOTRALink,
        DemoPageSource,
        ControlSource,
        StyleSource,
        Video
    }
}
