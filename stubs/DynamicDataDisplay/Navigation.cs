// Stand-in for DynamicDataDisplay's navigation elements. They only stand in the plotter's children so the callers can
// remove them by type; they take no input.
namespace Microsoft.Research.DynamicDataDisplay
{
    public class MouseNavigation { }

    public class KeyboardNavigation { }

    public class HorizontalAxisNavigation { }

    public class VerticalAxisNavigation { }
}
