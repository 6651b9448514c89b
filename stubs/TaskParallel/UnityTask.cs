// Stand-in for CI.TaskParallel (Unity task library): UnityTask.Run runs the work on a .NET thread-pool thread; WaitAll blocks until done.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CI.TaskParallel
{
	public class UnityTask
	{
		internal Task task;

		public static UnityTask<T> Run<T>(Func<T> work) { return new UnityTask<T> { task = Task.Run(work) }; }
		public static void WaitAll(params UnityTask[] tasks) { Task.WaitAll(tasks.Select(t => t.task).ToArray()); }
	}

	public class UnityTask<T> : UnityTask
	{
		public T Result { get { return ((Task<T>)this.task).Result; } }
	}
}
