/*
 * Keeps objects in insertion order in objectRef, beside DepthMapIndex entries that are sorted to
 * give a drawing order. UpdateIndex gives each entry the negated depth of the object at the same
 * position, plus that position, then sorts the entries ascending by that key, so they run from
 * greatest depth to least. GetObjectByIndex and RenderObjects read objects through the sorted
 * entries. Depth changes only take effect at the next UpdateIndex.
 */
using System;
using System.Collections.Generic;


namespace LittleBigTable
{
    public class ObjectSets
    {
        private List<DepthMapIndex> indice;

        private List<Object> objectRef;
        
        DepthMapIndex dmi;
        private int ObjectCount;


        public ObjectSets()
        {
            objectRef = new List<Object>();
            indice = new List<DepthMapIndex>();
            ObjectCount = 0;
        }

        public int GetObjectCount()
        {
            return ObjectCount;
        }

        /// <summary>
        /// i is a position in depth order, not in insertion order.
        /// </summary>
        public Object GetObjectByIndex(int i)
        {
            int index = indice[i].Index;
            return objectRef[index];
        }


        ///object operator
        public void AddObject(Object obj)
        {
            objectRef.Add(obj);
            dmi = new DepthMapIndex();
            dmi.Depth = -obj.GetObjectDepth();
            indice.Add(dmi);
            ObjectCount += 1;
            UpdateIndex();
        }

        public void DeleteObject(Object item)
        {   int delete_item = 0;
            for (; delete_item < ObjectCount; delete_item++)
            {
                if (objectRef[delete_item]==item)
                {
                    break;
                }
            }
            indice.Remove(indice[delete_item]);
            objectRef.Remove(item);
            ObjectCount -= 1;
            UpdateIndex();
        }

        public void RenderObjects(Shader shader,D3DDevice devices,Lighting lighting,Camera camera)
        {   Object obj;
            int index;
            for(int i = 0;i < ObjectCount; i++)
            {   index = indice[i].Index;
                obj = objectRef[index];
                obj.Render(shader, devices.GetDevice(), lighting, camera, 0);
            }                
        }

        /// <summary>
        /// For example, depths 2, 5 and 3 give keys -2, -5 and -3, which sort to -5, -3, -2 with
        /// Index 1, 2, 0, so the depth-5 object comes first.
        /// </summary>
        public void UpdateIndex()
        {
            // update depth
            for (int i = 0; i < ObjectCount; i++)
            {

                indice[i].Depth = -objectRef[i].GetObjectDepth();
                indice[i].Index = i;
            }
            // sort
            QuickSort(ref indice,0,ObjectCount-1);
        }


        /// <summary>
        /// In-place recursive quicksort of entries first..last by Depth; a range of zero or one
        /// entry returns at once.
        /// </summary>
        private void QuickSort(ref List<DepthMapIndex> objects, int first, int last)
        {
            int pivot;
            if (last > first)
            {
                pivot = Partition(ref objects, first, last);
                QuickSort(ref objects, first, pivot - 1);
                QuickSort(ref objects, pivot + 1, last);
            }
        }
        private int Partition(ref List<DepthMapIndex> objects, int first, int last)
        {
            // The first entry is the pivot. left skips entries at or below it and right skips
            // entries above it, swapping misplaced pairs until the two meet.
            float compare_depth = objects[first].Depth;
            DepthMapIndex depth_map;
            int left = first + 1;
            int right = last;
            while (right > left)
            {
                while (left <= right && objects[left].Depth <=compare_depth)
                {
                    left++;
                }

                while (left <= right && objects[right].Depth > compare_depth)
                {
                    right--;
                }

                if (right > left)
                {
                    depth_map = objects[right];
                    objects[right] = objects[left];
                    objects[left] = depth_map;
                }
            }
            // Moves right back to the last entry below the pivot and swaps the pivot there; if no
            // such entry exists, the pivot stays at first.
            while (right > first && objects[right].Depth >= compare_depth)
            {
                right--;
            }

            if (compare_depth > objects[right].Depth)
            {

                depth_map = objects[first];
                objects[first] = objects[right];
                objects[right] = depth_map;
                return right;
            }
            else
            {

                return first;
            }


        }
    }


}
