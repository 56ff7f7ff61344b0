namespace SyteTra.Core.Views
{
    public partial class SyteTraTrailListPage : global::SyteTra.Core.Views.ContentPageBase
    {
        public SyteTraTrailListPage()
        {
            this.InitializeComponent();
        }
    }
}
