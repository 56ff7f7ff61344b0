namespace SyteTra.Core.Views
{
    public partial class SyteTraTrailListPage : global::SyteTra.Core.ContentPageBase
    {
        public SyteTraTrailListPage()
        {
            this.InitializeComponent();
        }
    }
}
