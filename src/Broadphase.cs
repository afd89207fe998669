/*
 * Finds pairs of objects whose axis-aligned boxes overlap, treating each object as a cube of
 * half-width Radius around Position. Update writes start and end coordinates per axis, sorts them,
 * and ExtractOverlapping sweeps each axis to fill a per-object list of lower-numbered objects
 * overlapping it on that axis. IntegradeXYZ keeps only those found on all three axes and appends
 * them to the public indexInv. Nothing in Update empties indexInv, so Clear must be called between
 * frames or results pile up. All per-object arrays are sized by the object count given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SlimDX;

namespace LittleBigTable
{
    public class Broadphase
    {
        /// <summary>
        /// Endpoint lists for one axis each; they are filled, sorted, swept and emptied within a
        /// single Update call.
        /// </summary>
        private List<sValue> listSEX;
        private List<sValue> listSEY;
        private List<sValue> listSEZ;

        /// <summary>
        /// Entry i holds the indices smaller than i whose intervals overlap object i on that axis.
        /// The constructor leaves the elements null, and ExtractOverlapping allocates them.
        /// </summary>
        private List<int>[] indexInvX;
        private List<int>[] indexInvY;
        private List<int>[] indexInvZ;

        /// <summary>
        /// Entry i holds each lower index whose box overlaps object i on all three axes.
        /// </summary>
        public List<int>[] indexInv;

        /// <summary>
        /// The list passed in must not hold more objects than the one given to the constructor, or
        /// the per-object arrays are indexed past their end.
        /// </summary>
        public void Update(List<ZD3DObject> ObjList)
        {
                    // AABB matching using SAP //
                    for (int i = 0; i < ObjList.Count; i++)
                    {
                        listSEX.Add(new sValue(ObjList[i].Position.X - ObjList[i].Radius, i, true));
                        listSEY.Add(new sValue(ObjList[i].Position.Y - ObjList[i].Radius, i, true));
                        listSEZ.Add(new sValue(ObjList[i].Position.Z - ObjList[i].Radius, i, true));

                        listSEX.Add(new sValue(ObjList[i].Position.X + ObjList[i].Radius, i, false));
                        listSEY.Add(new sValue(ObjList[i].Position.Y + ObjList[i].Radius, i, false));
                        listSEZ.Add(new sValue(ObjList[i].Position.Z + ObjList[i].Radius, i, false));
                    }

                    // List.Sort is not stable, so when one interval ends exactly where another
                    // starts, whether the two count as overlapping depends on the order the sort
                    // leaves them in.
                    listSEX.Sort((p1, p2) => p1.value.CompareTo(p2.value));
                    listSEY.Sort((p1, p2) => p1.value.CompareTo(p2.value));
                    listSEZ.Sort((p1, p2) => p1.value.CompareTo(p2.value));

                    ExtractOverlapping(listSEX, ObjList, indexInvX);
                    ExtractOverlapping(listSEY, ObjList, indexInvY);
                    ExtractOverlapping(listSEZ, ObjList, indexInvZ);

                    listSEX.Clear();
                    listSEY.Clear();
                    listSEZ.Clear();

                    // Must run after all three sweeps, because it reads the lists they allocate.
                    IntegradeXYZ(ObjList.Count);

                    for (int i = 0; i < ObjList.Count; i++)
                    {
                        indexInvX[i].Clear();
                        indexInvY[i].Clear();
                        indexInvZ[i].Clear();
                    }
        }
            
        public Broadphase(List<ZD3DObject> ObjList)
        {
            listSEX = new List<sValue>();
            listSEY = new List<sValue>();
            listSEZ = new List<sValue>();

            indexInvX = new List<int>[ObjList.Count];
            indexInvY = new List<int>[ObjList.Count];
            indexInvZ = new List<int>[ObjList.Count];

            indexInv = new List<int>[ObjList.Count];
            for (int l = 0; l < indexInv.Length; l++)
            {
                indexInv[l] = new List<int>();
            }
        }

        public void IntegradeXYZ(int Count) 
        {
            int[] overlapCount = new int[Count];
            int j = 0;
            while (j < Count)
            {
                overlapCount[j] = 0;
                j++;
            }
            // For object i, counts how many of the three axis lists name each other object, and a
            // count of 3 means overlap on every axis. Each pair is entered at most once per axis,
            // so the count cannot exceed 3. Example: if indexInvX[5], indexInvY[5] and
            // indexInvZ[5] all contain 2, but only X and Y contain 4, then 2 is added to
            // indexInv[5] and 4 is not.
            for (int i = 0; i < Count; i++)
            {
                for (j = 0; j < indexInvX[i].Count; j++)
                    overlapCount[indexInvX[i][j]]++;

                for (j = 0; j < indexInvY[i].Count; j++)
                    overlapCount[indexInvY[i][j]]++;

                for (j = 0; j < indexInvZ[i].Count; j++)
                    overlapCount[indexInvZ[i][j]]++;

                    for (j = 0; j < Count; j++)
                        if (overlapCount[j] == 3)
                            indexInv[i].Add(j);

                    // Reset so that the next object's tally starts from zero.
                    for (j = 0; j < Count; j++)
                        overlapCount[j] = 0;  
            }
        }

        /// <summary>
        /// Walks the sorted endpoints while invA holds the objects whose interval is still open,
        /// and a new interval overlaps every open one. Example: object 0 spans [-1, 1] and object 1
        /// spans [0.5, 2.5], sorted as S0, S1, E0, E1. At S1 invA is {0}, 0 is not greater than 1,
        /// so 0 goes into listIndex[1].
        /// </summary>
        public void ExtractOverlapping(List<sValue> list, List<ZD3DObject> ObjList, List<int>[] listIndex)
        {
            List<int> invA = new List<int>();//// 닿아있는 factor의 index를 집어넣는 array
            int j = 0;
        // A fresh list per object replaces whatever the previous call left in that slot.
        while(j<ObjList.Count)
            {
                listIndex[j] = new List<int>();
                j++;
            }


            j = 0;
            while (j < list.Count)
            {
                /////// sValue의 리스트에 있는 모든 값들을 Start or End에 따라서 ///////  
                if (list[j].isStart == true) /// S이면
                {
                    for (int i = 0; i < invA.Count; i++)
                    {
                        if (invA[i] > list[j].index)
                        {
                            //////스타트 인 값보다 index값이 더 큰 값인 것을 추출
                            listIndex[invA[i]].Add(list[j].index);
                        }
                        else//// 큰 index값을 가지고 있는 factor의 indexInv의 list에 값을 추가해준다.
                        {
                            listIndex[list[j].index].Add(invA[i]);
                        }
                    }
                    invA.Add(list[j].index);
                }
                else //// E이면, factor의 index값을 참조하고 있는 리스트에서 제거
                {
                    invA.Remove(list[j].index);
                }
                j++;
            }
        }

        /// <summary>
        /// Empties the combined results. Call it before the next Update, because IntegradeXYZ only
        /// appends.
        /// </summary>
        public void Clear(int Count)
        {
            for(int i=0; i<Count; i++)
            {
                indexInv[i].Clear();
                
            }
        }
    }

    /// <summary>
    /// Holds two object indices as one pair.
    /// </summary>
    public class SAPCollisionPair
    {
        public int index1, index2;
        public SAPCollisionPair(int idx1, int idx2)
        {
            this.index1 = idx1;
            this.index2 = idx2;
        }
    }
    /// <summary>
    /// One interval endpoint on one axis: its coordinate, the owning object's index, and whether it
    /// opens or closes the interval.
    /// </summary>
    public class sValue
    {
        public float value;
        public int index;
        public bool isStart;

        public sValue(float v, int idx, bool isStart)
        {
            this.value = v;
            this.index = idx;
            this.isStart = isStart;
        }
    }


}
