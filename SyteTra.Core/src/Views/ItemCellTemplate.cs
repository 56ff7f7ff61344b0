using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    /// <summary>
    /// Cell loader of the trail stop page's species checklist:
    /// new DataTemplate(loader.LoadDataTemplate). parentValues and root record where the template
    /// sits (template, list, layouts, page); the cell binds to its bird and needs neither.
    /// </summary>
    public class ItemCellTemplate
    {
        public object[] parentValues;

        public SyteTraTrailStopInfoPage root;

        public object LoadDataTemplate()
        {
            return new BirdChecklistCellView();
        }
    }
}
