/*
 * Keeps an observable GameCheckRecord collection and a busy flag. It declares load, save, refresh,
 * add-or-update, offline processing and sending a record for a GameCheckResult. It also declares
 * lookups of CWD counties, harvest sample locations and form availability.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using SyteTra.Core.Models;

namespace SyteTra.Core.Interfaces
{
    public interface IGameCheckService
    {
        ObservableCollection<GameCheckRecord> Records { get; set; }

        bool IsBusy { get; }

        Task Load();

        Task Save();

        Task<bool> Refresh();

        Task AddOrUpdate(GameCheckRecord record);

        void ProcessOfflineGameChecks();

        Task<GameCheckResult> Send(GameCheckRecord record);

        Task<GameCheckCwdCounties> GetCWDCounties();

        Task<DropDownLocations> GetHarvestSampleLocations();

        /// <summary>
        /// Takes a list of integers and answers with an async bool.
        /// </summary>
        Task<bool> CheckAvailableForms(System.Collections.Generic.List<int> x);

    }
}
