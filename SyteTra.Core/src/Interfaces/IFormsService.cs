/*
 * Keeps an observable FormsRecord collection and a busy flag. It declares load, save,
 * add-or-update, offline processing and two send calls.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SyteTra.Core.Models.Forms;

namespace SyteTra.Core.Interfaces
{
	public interface IFormsService
	{
		ObservableCollection<FormsRecord> Records { get; set; }

		bool IsBusy { get; }

		Task Load();

		Task Save();

		Task AddOrUpdate(FormsRecord record);

		void ProcessOfflineForms();

		Task<string> Send(FormsRecord record);

		Task<object> SendComplete(FormsRecord record);
    }
}
