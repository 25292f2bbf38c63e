/*
 * Draws an outline by copying the graphic's vertices around a circle in effectColor. Each copy is
 * offset by effectDistance times the cosine and sine of its angle. The original vertex stream is
 * then replaced with the expanded one.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Pool;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/Outline More", 82)]
	public class OutlineMore : Shadow {
        [Range(0, 4)]
        [SerializeField] int quality;


        protected OutlineMore () {}


        public override void ModifyMesh (VertexHelper vh)
        {
            if (!IsActive())
                return;

            // The number of directions starts at 4 and doubles once per quality level: quality 0
            // gives 4, 2 gives 16 and 4 gives 64.
            int mutiplier = 4;
            for (int i = 0; i < quality; i++) {
                // perform a horizontal and vertical duplication
                mutiplier = mutiplier * 2;
            }

            var verts = CollectionPool<List<UIVertex>, UIVertex>.Get(); 

            vh.GetUIVertexStream(verts);
            // Reserves room for the original vertices plus one copy per direction, so the list
            // does not grow during the loop.
            var neededCapacity = verts.Count * (1 + mutiplier);
            if (verts.Capacity < neededCapacity) {
                verts.Capacity = neededCapacity;
            }

            float startAngle = Mathf.PI / 4f;
            // Directions are spread evenly from 45 degrees, so four directions fall on the
            // diagonals at 45, 135, 225 and 315.
            float deltaAngle = 2f * Mathf.PI / mutiplier;
            int start = 0;
            int end = 0;
            for(int i = 0; i < mutiplier; i++) {
                float rad = startAngle + deltaAngle * i;
                // Each pass works on the vertex range from the previous pass's count to the
                // current count.
                start = end;
                end = verts.Count;
                ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, Mathf.Cos(rad) * effectDistance.x, Mathf.Sin(rad) * effectDistance.y); 
            }

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
            CollectionPool<List<UIVertex>, UIVertex>.Release(verts);
        }
    }
}
