using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    /// <summary>
    /// Cell loader of the trail stop page's taxonomic checklist:
    /// new DataTemplate(loader.LoadDataTemplate). parentValues and root record where the template
    /// sits (template, list, layouts, page); the cell binds to its taxonomy group and needs
    /// neither.
    /// </summary>
    public class TaxonomyCellTemplate
    {
        public object[] parentValues;

        public SyteTraTrailStopInfoPage root;

        public object LoadDataTemplate()
        {
            return new BirdTaxonomyChecklistCellView();
        }
    }
}
