// Stand-in for Silverlight's System.ComponentModel.DesignerProperties: this never runs in a designer.
namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool
        {
            get { return false; }
        }
    }
}
