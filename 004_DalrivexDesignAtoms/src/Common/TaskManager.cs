/*
 * Shares asynchronous work by string key, so callers asking for a key whose entry is still stored
 * await one inner task instead of running the delegate again. GetOrAddTask stores an unstarted
 * outer task wrapping the delegate, starts it once and awaits twice to unwrap the result.
 * Continuations remove the entry once the delegate fails or its returned task completes, so later
 * calls run it anew.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using NLog;
using Dalrivex.DesignAtoms.ExtensionMethods;

namespace Dalrivex.DesignAtoms.Common
{
  public class TaskManager<T>
  {
    readonly ConcurrentDictionary<string, Task<Task<T>>> _tasks = new ConcurrentDictionary<string, Task<Task<T>>>();
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    private readonly object _taskRunLock = new object();

    public async Task<T> GetOrAddTask(string key, Func<Task<T>> createTaskAction)
    {
      _logger.TraceExt($"GetOrAddTask CreateTask key {key}");
      // CreateTask runs on every call; when the key already exists, the new unstarted task it
      // builds is discarded.
      var task = _tasks.GetOrAdd(key, CreateTask(createTaskAction));
      if (task.Status == TaskStatus.Created)
      {
        var startTask = false;
        lock (_taskRunLock)
        {
          // Checked again under the lock so only one caller starts the task, since Start on an
          // already started task throws.
          if (task.Status == TaskStatus.Created)
          {
            task.ContinueWith(t =>
            {
              OnOuterTaskCompleted(key, t);
            });
            task.Start();
            startTask = true;
          }
        }
        if (startTask)
        {
          _logger.TraceExt($"GetOrAddTask CreateTask id {task.Id} started");
        }
      }
      
      // The outer task yields the inner task the delegate returned; awaiting that one gives the
      // value.
      var taskResult = await task.ConfigureAwait(false);
     
      _logger.TraceExt($"GetOrAddTask CreateTask id {task.Id} taskResult 1 {key}");
      var result = await taskResult.ConfigureAwait(false);
      
      _logger.TraceExt($"GetOrAddTask CreateTask id {task.Id} taskResult 2 {key}");
      return result;
    }

    private Task<Task<T>> CreateTask(Func<Task<T>> taskAction)
    {
      var task = new Task<Task<T>>(taskAction);
      _logger.TraceExt($"CreateTask {task.Id}");
      return task;
    }

    private void OnOuterTaskCompleted(string key, Task<Task<T>> obj)
    {
      // The entry is removed only after the inner task finishes, so callers arriving meanwhile
      // share it; if the delegate itself failed, the entry is removed at once.
      if (obj.Status != TaskStatus.RanToCompletion)
      {
        TryRemoveTask(key);
        return;
      }
      obj.Result.ContinueWith(innerTask =>
      {
        OnInnerTaskCompleted(key, innerTask);
      });
    }

    private void OnInnerTaskCompleted(string key, Task<T> obj)
    {
      _logger.TraceExt($"TaskManager inner task completed id {obj.Id} key {key} - removing from tasks");
      TryRemoveTask(key);
    }

    private void TryRemoveTask(string id)
    {
      TryRemoveTask(id, out Task<Task<T>> removedTask);
    }

    /// <summary>
    /// Called only from completion continuations, so the outer task disposed here has already
    /// finished.
    /// </summary>
    private bool TryRemoveTask(string id, out Task<Task<T>> removedTask)
    {
      var result = _tasks.TryRemove(id, out removedTask);
      if (result)
      {
        removedTask?.Dispose();
      }
      return result;
    }
  }
}
