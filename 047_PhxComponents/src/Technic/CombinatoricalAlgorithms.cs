/*
 * Lazily lists every permutation of 0..numElements-1 in Steinhaus–Johnson–Trotter order, where
 * each step swaps two neighbouring entries of one shared array.
 */
using System.Collections.Generic;

namespace Phx.Components.Technic {
    class CombinatoricalAlgorithms {
        // From http://en.wikipedia.org/wiki/Steinhaus-Johnson-Trotter_algorithm
        internal static IEnumerable<int[]> Permutations(int numElements) {
            int[] p = new int[numElements]; // permutation
            int[] pi = new int[numElements]; // inverse permutation
            int[] d = new int[numElements]; // direction = 1 or -1
            for (int i = 0; i < numElements; i++) {
                p[i] = i;
                pi[i] = 0;
                d[i] = 1;
            }
            // The same array p is yielded every time and changed in place afterwards, so a caller
            // must copy it to keep a permutation.
            yield return p;

            int sd = numElements - 1; // start direction
            int od = 0; // offset direction

            // Example for 2 elements: [0,1] is yielded, the swap gives [1,0], then pos reaches
            // sd+1 at every level down to sd 0, which ends the loop.
            while (true) {
                int pos = pi[sd] + d[sd];
                if (pos < 0) {
                    d[sd] = -d[sd];
                    sd--;
                } else if (pos == (sd + 1)) {
                    if (sd == 0) {
                        break;
                    }
                    od++;
                    d[sd] = -d[sd];
                    sd--;
                } else {
                    // The two indices differ by d[sd], so neighbours are swapped; od shifts the
                    // window by the levels that already reached their end.
                    int m = p[sd - pi[sd] + od];
                    p[sd - pi[sd] + od] = p[sd - pos + od];
                    p[sd - pos + od] = m;
                    pi[sd] = pos;
                    yield return p;

                    sd = numElements - 1;
                    od = 0;
                }
            }
        }
    }
} 
