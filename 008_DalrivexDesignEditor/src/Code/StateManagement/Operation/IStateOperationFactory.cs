/*
 * Creates the eight state operation objects, one method each: save, pre-save, load, hash,
 * existence check, stream read, delete and copy.
 */
namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
    public interface IStateOperationFactory
    {
        SaveStateOperation CreateSaveStateOperation();

        PreSaveStateOperation CreatePreSaveStateOperation();

        LoadStateOperation CreateLoadStateOperation();

        GetStateHashOperation CreateGetStateHashOperation();

        CheckStateExistsOperation CreateCheckStateExistsOperation();

        GetStateStreamOperation CreateGetStateStreamOperation();

        DeleteStateOperation CreateDeleteStateOperation();

        CopyStateOperation CreateCopyStateOperation();
    }
}
