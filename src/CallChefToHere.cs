/*
 * Sends the Chef singleton to this object: to its PointOfInterest when one is attached, otherwise
 * to its transform, cancellable through ct.
 */
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Threading;

public class CallChefToHere : MonoBehaviour
{
    public async UniTask Go(CancellationToken ct = default)
    {
        var poi = GetComponent<PointOfInterest>();
        if (poi)
            await Chef.I.GoToPOI(poi, ct);
        else
            await Chef.I.GoToWorld(transform, ct);
    }
}
