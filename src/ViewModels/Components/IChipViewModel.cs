/*
 * Contract for a removable chip that holds a data item of type TData.
 */
namespace AgentDetectionUtility.ViewModels.Components
{
    public interface IChipViewModel<TData> where TData : class
    {
        TData Data { get; set; }
        void RemoveItem();
    }
}
