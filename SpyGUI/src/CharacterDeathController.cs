/*
 * Turns a character whose health drops to zero or below into a ragdoll corpse. Update runs a small
 * state machine: state 0 polls health, state 1 strips the living-character components, and state
 * 2, a frame later, swaps the skeleton for an instance of RagdollPrefab. The new skeleton copies
 * the old pose bone by bone, matched only by GameObject name, and each SkinnedMeshRenderer under
 * the graphics root is rebound to it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (Character))]
public class CharacterDeathController : MonoBehaviour 
{
    public GameObject RagdollPrefab;

    private bool _ragdollMode = false;
    /// <summary>
    /// 0 = alive, 1 = dying, 2 = building the ragdoll; the value only ever increases.
    /// </summary>
    private int _state = 0;

    void Update()
    {
        if(_state == 0)
        {
            Character character = GetComponent<Character>();
            if (character.CurrentHealth <= 0)
            {
                _state = 1;
            }
        }

        // This is not an else-if, so the frame that detects death also runs the teardown. State 2
        // waits for the next frame, after the deferred Destroy calls have taken effect.
        if (_state == 1)
        {
            DestroyLivingCharacterComponents();
            _state = 2;
        }
        else if (_state == 2)
        {
            GenerateDeadCharacterComponents();
        }
    }

    void DestroyLivingCharacterComponents()
    {
        // The collider stays but becomes a trigger, so the body stops blocking movement.
        collider.isTrigger = true;

        Destroy(rigidbody);
        Destroy(GetComponent<Animator>());
        Destroy(GetComponent<CharacterGraphics>());
        Destroy(GetComponent<MeshFilter>());

        AIComponent[] components = GetComponents<AIComponent>();

        foreach(AIComponent com in components)
        {
            Destroy(com);
        }

        NPC npc = GetComponent<NPC>();
        if(npc != null)
        {
            // Called before the NPC is destroyed so it can still speak its death line.
            npc.OnDeath();
            Destroy(npc);
        }

        Transform circleTransform = transform.FindChild("Circle");
        if(circleTransform != null)
        {
            Destroy(circleTransform.gameObject);
        }
    }

    void GenerateDeadCharacterComponents()
    {
        Dictionary<string, Transform> ragdollHierarchy = new Dictionary<string, Transform>();
        Dictionary<string, Transform> characterHierarchy = new Dictionary<string, Transform>();
        Dictionary<string, Transform> missingBones = new Dictionary<string, Transform>();

        Character character = GetComponent<Character>();

        GameObject ragdollGameObject = Instantiate(RagdollPrefab) as GameObject;
        GameObject graphicsRoot = transform.GetChild(0).gameObject;

        // With more than one child, the second child is taken as the graphics root; its first
        // child is the old skeleton.
        if (transform.childCount > 1)
            graphicsRoot = transform.GetChild(1).gameObject;

        GameObject oldCharacterObject = graphicsRoot.transform.GetChild(0).gameObject;

        _ragdollMode = true;

        ragdollGameObject.name = oldCharacterObject.name;//replace ragdoll skeleton from old only from name
        ragdollGameObject.transform.parent = oldCharacterObject.transform.parent;
        ragdollGameObject.transform.position = oldCharacterObject.transform.position;

        ragdollGameObject.transform.rotation = oldCharacterObject.transform.rotation;
        ragdollGameObject.transform.localScale = oldCharacterObject.transform.localScale;

        ragdollGameObject.transform.parent = oldCharacterObject.transform.parent;
        
        // Bone names must be unique within each hierarchy, since Dictionary.Add throws on a
        // repeated name.
        FillFromTransform(ragdollHierarchy, ragdollGameObject.transform);
        FillFromTransform(characterHierarchy, oldCharacterObject.transform);

        foreach(string key in ragdollHierarchy.Keys)
        {
            // Every ragdoll bone name must also exist in the old skeleton, otherwise the lookup
            // throws KeyNotFoundException.
            ragdollHierarchy[key].transform.localPosition = characterHierarchy[key].transform.localPosition;
            ragdollHierarchy[key].transform.localRotation = characterHierarchy[key].transform.localRotation;
        }

        foreach(string key in characterHierarchy.Keys)
        {
            if(!ragdollHierarchy.ContainsKey(key))
            {
                missingBones.Add(key, characterHierarchy[key]);
            }
        }

        // Missing bones are rebuilt in three passes. All are created first, so the parenting pass
        // can find a parent that is itself a missing bone, and local pose is set only after
        // parenting so it is relative to the new parent.
        foreach(Transform missingBone in missingBones.Values)
        {
            GameObject gameObject = new GameObject(missingBone.name);
            ragdollHierarchy.Add(gameObject.name, gameObject.transform);
        }

        foreach(Transform missingBone in missingBones.Values)
        {
            Transform existBone = ragdollHierarchy[missingBone.name];
            existBone.transform.parent = ragdollHierarchy[missingBone.transform.parent.name];
        }

        foreach(Transform missingBone in missingBones.Values)
        {
            Transform existBone = ragdollHierarchy[missingBone.name];
            existBone.transform.localPosition = missingBone.transform.localPosition;
            existBone.transform.localRotation = missingBone.transform.localRotation;
        }

        for(int i = 0; i < graphicsRoot.transform.childCount; i++)
        {
            GameObject objectGameObject = graphicsRoot.transform.GetChild(i).gameObject;
            SkinnedMeshRenderer renderer = objectGameObject.GetComponent<SkinnedMeshRenderer>();

            if(renderer != null)
            {
                // The merged map now holds every name from both skeletons, so each renderer bone
                // resolves unless its name is in neither.
                Transform[] newBones = new Transform[renderer.bones.Length];
                for(int j = 0; j < renderer.bones.Length; j++)
                {
                    string name = renderer.bones[j].gameObject.name;
                    newBones[j] = ragdollHierarchy[name];
                }
                renderer.bones = newBones;
                renderer.rootBone = ragdollHierarchy[renderer.rootBone.gameObject.name];
            }
        }

        oldCharacterObject.name = "oldSkeleton";
        Destroy(oldCharacterObject);
        // Removing this component ends the state machine, so state 2 runs exactly once; the added
        // UsableObject lets the body be used afterwards.
        Destroy(this);//rip
        gameObject.AddComponent<UsableObject>();
    }

    void FillFromTransform(Dictionary<string, Transform> output, Transform root)
    { 
        
        // Pre-order depth-first walk that keys each transform under the root, the root included,
        // by its GameObject name.
        output.Add(root.gameObject.name, root);
        for(int i = 0; i < root.childCount; i++)
        {
            FillFromTransform(output, root.GetChild(i));
        }
    }
}
