/*
 * Runs the base singleton instantiator's Awake and OnEnable unchanged.
 */
using UnityEngine;

public class ELVONEXInGameUIInstantiator : ELVONEXSingletonObjectInstantiator
{
    void Awake()
    {
        base.Awake();
    }

    void OnEnable()
    {
        base.OnEnable();
    }
}
