/*
 * Runs a simple evolutionary search. A small population is copied from the start item, and each
 * member spawns randomly modified clones whose spread shrinks over the generations. Only the
 * lowest-scoring items survive, and the best item of the last generation is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObnoRio
{
    class ParamOptimizer
    {
        /// <summary>
        /// Parameter anhand von start durch Evaluation und zufälliger Modifikation
        /// bestenmöglich lösen.
        /// </summary>
        /// <param name="start">Startparameter</param>
        /// <param name="generationsize">Populationsgröße</param>
        /// <param name="generationcount">Anzahl Populationen</param>
        /// <returns></returns>
        public static ParamOptimizeItem Solve(ParamOptimizeItem start,
        int generationsize, int generationcount)
        {
            const int considerbestitems = 50;

            // generationsize must be at least 50, otherwise p is 0 and the next line divides by
            // zero. For example, 200 gives p = 4 survivors and q = 50 items per survivor.
            int p = generationsize / considerbestitems;
            int q = generationsize / p;

            ParamOptimizeItem[] pop = new ParamOptimizeItem[p];
            for (int i = 0; i < p; i++)
            {
                pop[i] = start.Clone();
                if (i > 0)
                    pop[i].Modify(1.0);
            }
            // sigma decays as exp(-10 j / generationcount): with 100 generations it starts at 1.0
            // and ends near 5e-5.
            double sigmaFactor = -10.0 / generationcount;

            for (int j = 0; j < generationcount; j++)
            {
                SortedDictionary<double, ParamOptimizeItem> TmpDict =
                new SortedDictionary<double, ParamOptimizeItem>();

                double sigma = Math.Exp(sigmaFactor * j);

                foreach (ParamOptimizeItem item in pop)
                {
                    // Items with equal scores share a key, so the later one replaces the earlier.
                    // The unmodified parent competes alongside its q - 1 mutants.
                    TmpDict[item.Evaluate()] = item;

                    for (int i = 1; i < q; i++)
                    {
                        ParamOptimizeItem newItem = item.Clone();
                        newItem.Modify(sigma);
                        TmpDict[newItem.Evaluate()] = newItem;
                    }
                }

                KeyValuePair<double, ParamOptimizeItem>[] SortedPop = TmpDict.ToArray();

                for (int i = 0; i < p; i++)
                    pop[i] = SortedPop[i].Value;
            }

            return pop[0];
        }

    }
}
