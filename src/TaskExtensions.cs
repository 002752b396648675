/*
 * Bridges tasks into coroutines: AsIEnumerator yields each frame until completion, then rethrows a
 * fault's AggregateException; RunAsync awaits without returning a task.
 */
using System.Collections;
using System.Threading.Tasks;

public static class TaskExtensions
{
    public static IEnumerator AsIEnumerator(this Task task)
    {
        while (!task.IsCompleted)
        {
            yield return null;
        }
        if (task.IsFaulted)
        {
            throw task.Exception;
        }
    }

    public static async void RunAsync(this Task task)
    {
        await task;
    }
}
