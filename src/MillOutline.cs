/*
 * Draws an eight-direction outline around UI graphics with the effect color. Four passes offset
 * diagonally, then four offset along the axes. Each ApplyShadow pass appends copies of the vertex
 * range it is given and shifts them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[AddComponentMenu("UI/Effects/Mill Outline")]
public class MillOutline : Shadow
{
    protected MillOutline()
    { }

    public override void ModifyVertices(List<UIVertex> verts)
    {
        // An inactive effect leaves the vertices unchanged.
        if (!IsActive())
            return;

        // Each pass works on the block appended by the previous pass, starting at the count
        // recorded before it. So with n source vertices, the list grows from n to 2n, 3n and
        // finally 9n.
        int start = 0;
        int end = verts.Count;

        //  Draw 4
        ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);

        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);

        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x,effectDistance.y);

        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x,-effectDistance.y);

        //  Remaining 4
        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x,0);

        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x,0);

        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count,0, effectDistance.y);

        start = end;
        end = verts.Count;
        ApplyShadow(verts, effectColor, start, verts.Count,0,-effectDistance.y);
    }
}
