/*
 * Carries an array of state info entries with its page count, page size and item count.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement.Model {
    public class StatesInfoResult {
        public StateInfo[] StatesInfo { get; set; }
        public int PageCount { get; set; }
        public int PageSize { get; set; }
        public int ItemsCount { get; set; }
    }
}
