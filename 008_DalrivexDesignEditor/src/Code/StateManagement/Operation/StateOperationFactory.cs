using Autofac;
using Dalrivex.DesignAtoms.Serialization;
using Dalrivex.DesignAtoms.Storage.FileCache;
using Dalrivex.DesignEditor.Code.Configuration;
using Dalrivex.DesignEditor.ServiceFactory;

namespace Dalrivex.DesignEditor.Code.StateManagement.Operation
{
	/// <summary>
	/// Builds each state operation anew, with its services resolved from the container at that
	/// time, so operations never share services registered per dependency.
	/// </summary>
	public class StateOperationFactory : IStateOperationFactory
	{
		private readonly ILifetimeScope _scope;

		public StateOperationFactory(ILifetimeScope scope)
		{
			_scope = scope;
		}

		public SaveStateOperation CreateSaveStateOperation()
		{
			return new SaveStateOperation(_scope.Resolve<ITempStateStorage>(), _scope.Resolve<IBackupStateStorage>(),
				_scope.Resolve<IExternalStateStorage>(), _scope.Resolve<ISpConfiguration>(), _scope.Resolve<IFileCache>(),
				_scope.Resolve<IStateFileSerializer>(), _scope.Resolve<IProductArtifactsHelper>(), _scope.Resolve<IStateStorageFactory>());
		}

		public PreSaveStateOperation CreatePreSaveStateOperation()
		{
			return new PreSaveStateOperation(_scope.Resolve<ITempStateStorage>());
		}

		public LoadStateOperation CreateLoadStateOperation()
		{
			return new LoadStateOperation(_scope.Resolve<ITempStateStorage>(), _scope.Resolve<IBackupStateStorage>(),
				_scope.Resolve<IExternalStateStorage>(), _scope.Resolve<ISpConfiguration>(), _scope.Resolve<IStateFileSerializer>(),
				_scope.Resolve<IStateStorageFactory>());
		}

		public GetStateHashOperation CreateGetStateHashOperation()
		{
			return new GetStateHashOperation(_scope.Resolve<ITempStateStorage>(), _scope.Resolve<IExternalStateStorage>(),
				_scope.Resolve<IStateStorageFactory>());
		}

		public CheckStateExistsOperation CreateCheckStateExistsOperation()
		{
			return new CheckStateExistsOperation(_scope.Resolve<ITempStateStorage>(), _scope.Resolve<IBackupStateStorage>(),
				_scope.Resolve<ISpConfiguration>(), _scope.Resolve<IStateStorageFactory>(), _scope.Resolve<IExternalStateStorage>());
		}

		public GetStateStreamOperation CreateGetStateStreamOperation()
		{
			return new GetStateStreamOperation(_scope.Resolve<IExternalStateStorage>(), _scope.Resolve<IStateStorageFactory>());
		}

		public DeleteStateOperation CreateDeleteStateOperation()
		{
			return new DeleteStateOperation(_scope.Resolve<IExternalStateStorage>(), _scope.Resolve<IStateStorageFactory>());
		}

		public CopyStateOperation CreateCopyStateOperation()
		{
			return new CopyStateOperation(_scope.Resolve<IStateStorageFactory>());
		}
	}
}
