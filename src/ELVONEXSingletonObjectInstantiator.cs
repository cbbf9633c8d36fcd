/*
 * Instantiates a prefab either in Awake or on every OnEnable, depending on OnlyOnEnable. When
 * RequiredType is set, it skips instantiation if an object of that type already exists. It then
 * copies the chosen parent, transform and persistence settings onto the copy and can destroy its
 * own GameObject once that succeeds.
 */
using UnityEngine;

public class ELVONEXSingletonObjectInstantiator : MonoBehaviour
{
    public bool OnlyOnEnable;
    public bool KillMeOnSuccess;
    public GameObject ObjectPrefab;
    public bool RemoveCloneFromName = true;
    public bool SetSameParent;
    public bool SetSameTransform;
    public bool SetDontDestroyOnLoad;
    /// <summary>
    /// Resolved with System.Type.GetType; when set but not resolvable, nothing is instantiated at
    /// all.
    /// </summary>
    public string RequiredType = string.Empty;

    public void Awake()
    {
        if (this.OnlyOnEnable)
            return;
        this.DoInstantiate();
    }

    public void OnEnable()
    {
        if (!this.OnlyOnEnable)
            return;
        this.DoInstantiate();
    }

    private void DoInstantiate()
    {
        if (!this.ObjectPrefab)
            return;
        GameObject instance = null;
        if (this.RequiredType.Length > 0)
        {
            System.Type type = System.Type.GetType(this.RequiredType);
            if (type != null)
            {
                Object objectToCheck = Object.FindObjectOfType(type);
                if (objectToCheck)
                {
                    UnityEngine.Debug.Log("ELVONEXSingletonObjectInstantiator: " + objectToCheck + " is already exist");
                }
                else
                {
                    instance = Object.Instantiate<GameObject>(this.ObjectPrefab);
                }
            }
        }
        else
            instance = Object.Instantiate<GameObject>(this.ObjectPrefab);
        if (!instance)
            return;
        if (this.RemoveCloneFromName)
            instance.name = instance.name.Replace("(Clone)", string.Empty);
        // Passing false keeps the clone's prefab local values under the new parent; nothing is
        // reparented when this object has no parent.
        if (this.SetSameParent && this.transform.parent != null)
            instance.transform.SetParent(this.transform.parent, false);
        if (this.SetSameTransform)
        {
            instance.transform.position = this.transform.position;
            instance.transform.localScale = this.transform.localScale;
            instance.transform.rotation = this.transform.rotation;
        }
        if (this.SetDontDestroyOnLoad)
            Object.DontDestroyOnLoad(instance);
        // Self-destruction happens only after a clone was made, so every early return above leaves
        // this object alive.
        if (!this.KillMeOnSuccess)
            return;
        Object.Destroy(this.gameObject);
    }
}
