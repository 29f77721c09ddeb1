// Stand-in for the host's API: collection and task helpers, service weights and keywords.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace NationalInstruments.Core
{
    public enum CodeReadiness
    {
        ReleaseCandidate
    }

    public interface IWeightedService
    {
        double GetWeight<T>();
    }

    /// <summary>
    /// Export metadata "Keyword": the hardware expert a service is bound to.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BindsToKeywordAttribute : Attribute
    {
        public BindsToKeywordAttribute(string keyword)
        {
            Keyword = keyword;
        }

        public string Keyword { get; }
    }

    /// <summary>
    /// Export metadata "Weight".
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WeightAttribute : Attribute
    {
        public WeightAttribute(double weight)
        {
            Weight = weight;
        }

        public double Weight { get; }
    }

    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void RemoveWhere<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (var i = list.Count - 1; i >= 0; --i)
            {
                if (predicate(list[i]))
                {
                    list.RemoveAt(i);
                }
            }
        }

        public static IReadOnlyList<T> ToReadOnlyList<T>(this T item) => new[] { item };

        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            yield return item;
        }
    }

    public static class TaskExtensions
    {
        /// <summary>
        /// Lets the task run on without waiting for it; a fault is observed so it is not rethrown later.
        /// </summary>
        public static void IgnoreAwait(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
