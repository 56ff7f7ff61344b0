/*
 * Form payload: question list plus extra named values, both null until assigned.
 */
using System.Collections.Generic;

namespace SyteTra.Core.Models.Forms
{
    public class FormsData
    {
        public List<Question> Questions { get; set; }
        public List<AdditionalDataElement> AdditonalData { get; set; }
    }
}
