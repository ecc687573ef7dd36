/*
 * Holds the result of an interactor query: the found interactors plus the window ids they belong
 * to, merged with any extra window ids. The constructors keep WindowIds free of duplicates, and
 * both lists start empty, never null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Tobii.JalmeTro.Framework
{
    public class QueryResult
    {
        public QueryResult()
        {
            Interactors = new List<IInteractor>();
            WindowIds = new List<string>();
        }

        public QueryResult(IEnumerable<IInteractor> interactors, IEnumerable<string> additionalWindowIds)
            : this()
        {
            if (interactors != null)
            {
                Interactors.AddRange(interactors);
                WindowIds.AddRange(Interactors.Select(x => x.WindowId).Distinct());
            }

            if (additionalWindowIds != null)
            {
                // Interactors in windows A, A, B with extra ids B, C, C give WindowIds A, B, C.
                WindowIds.AddRange(additionalWindowIds.Except(WindowIds));
            }
        }

        public List<IInteractor> Interactors { get; private set; }
        public List<string> WindowIds { get; private set; }
    }
}
