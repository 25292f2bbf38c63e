/*
 * Holds BoolFunc and ITest values, single and in lists; SerializeReference lets Unity serialize
 * the interface-typed ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelegateField : MonoBehaviour
{
    public BoolFunc fun;
    [SerializeReference] public ITest inter;

    public List<BoolFunc> funs;
    [SerializeReference] public List<ITest> inters;

}
