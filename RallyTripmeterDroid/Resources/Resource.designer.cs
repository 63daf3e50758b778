// The resource ids that the code reads, as aapt numbers them from Resources/ (aapt package -m).
namespace RallyTripmeter.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}
