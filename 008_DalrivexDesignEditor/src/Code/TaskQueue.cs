/*
 * Runs work on a task factory from the provider with a concurrency limit and tracks each
 * unfinished task under a string id. Both AddTask overloads start the work and pass it to
 * ProcessCreatedTask, which stores it and attaches a continuation that removes it and logs faults.
 * The wait and query methods read only what is still stored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrivex.DesignAtoms.ExtensionMethods;
using Dalrivex.DesignEditor.Code.Services;
using Elmah;
using NLog;

namespace Dalrivex.DesignEditor.Code
{
	public class TaskQueue
	{
		private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

		private readonly TaskFactory _factory;
		/// <summary>
		/// Holds at most one task per id; a later task with the same id replaces the earlier entry.
		/// </summary>
		private readonly ConcurrentDictionary<string, Task> _tasks = new ConcurrentDictionary<string, Task>();

		public TaskQueue(string name, int maxConcurrentTasks, ITaskFactoryProvider taskFactoryProvider)
		{
			_factory = taskFactoryProvider.GetTaskFactory($"{name}TaskFactory", maxConcurrentTasks);
		}

		public Task AddTask(string id, Func<Task> createTaskFunc)
		{
			// StartNew on an async lambda yields a Task<Task>; Unwrap gives a task that completes
			// when the awaited work finishes, not when the lambda first yields.
			Task task = _factory.StartNew(async () =>
			{
				await createTaskFunc().ConfigureAwait(false);
			}).Unwrap();

			ProcessCreatedTask(id, task);

			return task;
		}

		public Task AddTask(string id, Action action)
		{
			Task task = _factory.StartNew(action);

			ProcessCreatedTask(id, task);

			return task;
		}

		public bool IsCompleted(string id)
		{
			if (_tasks.TryGetValue(id, out var task))
			{
				return task.Status == TaskStatus.RanToCompletion;
			}

			// An id with no entry counts as completed, since finished tasks are removed.
			return true;
		}

		public async Task WaitAllAsync()
		{
			if (!_tasks.Any())
			{
				return;
			}
			_logger.TraceExt("WaitAll() waiting");
			await Task.WhenAll(_tasks.Values.ToArray()).ConfigureAwait(false);
			_logger.TraceExt("WaitAll() done");
		}

		public async Task WaitAllAsync(Func<string, bool> keyPredicate)
		{
			// Works on a snapshot, so tasks added while waiting are not awaited.
			Task[] tasks = _tasks.ToArray().Where(pair => keyPredicate(pair.Key)).Select(pair => pair.Value).ToArray();
			_logger.TraceExt("WaitAllAsync(keyPredicate) waiting");
			try
			{
				await Task.WhenAll(tasks).ConfigureAwait(false);
			}
			finally
			{
				_logger.TraceExt("WaitAllAsync(keyPredicate) done");
			}
		}

		public Task WaitAllAsync(string taskId)
		{
			Task[] tasks = _tasks.Where(x => x.Key == taskId).Select(x => x.Value).ToArray();
			if (!tasks.Any())
			{
				return Task.CompletedTask;
			}
			_logger.TraceExt($"Waiting for Save tasks to complete with taskId '{taskId}'");
			return Task.WhenAll(tasks);
		}

		public Task CancelAndWaitAsync(string id)
		{
			_tasks.TryGetValue(id, out Task task);
			return task ?? Task.CompletedTask;
		}

		private void ProcessCreatedTask(string id, Task task)
		{
			_logger.TraceExt($"TaskQueue.AddTask(id={id}): Starting new task task.Id={task.Id}");

			_tasks.AddOrUpdate(id, task, (key, existingVal) => task);

			// Removal matches both key and task, so a replaced older task that finishes later
			// leaves the newer entry in place.
			task.ContinueWith(t =>
			{
				((ICollection<KeyValuePair<string, Task>>)_tasks).Remove(new KeyValuePair<string, Task>(id, task));

				if (t.IsFaulted)
				{
					Exception err = new Exception("Unhandled task exception", t.Exception);
					ErrorLog.GetDefault(null).Log(new Error(err));
					_logger.ErrorExt(err, $"TaskQueue.AddTask(id={id}): task.Id={task.Id} failed");
				}
				else
				{
					_logger.TraceExt($"TaskQueue.AddTask(id={id}): {task.Id} was completed successfully");
				}
			});
		}
	}
}
