/*
 * Lets a character pick up and drop a corpse by using it, and while it is held drags the ragdoll
 * behind the holder. OnUseItem keeps _holder and the character's CurrentlyCarryingCorpse pointing
 * at each other, so a corpse has at most one holder and a character at most one corpse. Update
 * finds the knee joints and ragdoll root by name, then each frame pins both knee rigidbodies
 * behind the holder.
 */
using UnityEngine;

public class DeadCharacter : MonoBehaviour
{
    private const string _pivotLeftName = "jntKneeL";
    private const string _pivotRightName = "jntKneeR";
    private const string _ragdollRootName = "jntRootCH3P";

    private GameObject _leftPivotObject;
    private GameObject _rightPivotObject;
    private GameObject _ragdollRoot;

    private Character _holder;

    void OnUseItem(Character character)
    {
        if(character.CurrentlyCarryingCorpse == this)
        {
            Debug.Log("releasing corpse mode");
            _holder = null;
            character.CurrentlyCarryingCorpse = null;
        }
        else
        {
            // When switching corpses, the character's previous corpse and this corpse's previous
            // holder are both unlinked before the new pair is linked.
            if(character.CurrentlyCarryingCorpse != null)
            {
                character.CurrentlyCarryingCorpse._holder = null;
            }

            if(_holder != null)
            {
                _holder.CurrentlyCarryingCorpse = null;
            }

            Debug.Log("carrying corpse mode");
            _holder = character;
            character.CurrentlyCarryingCorpse = this;
        }
    }

    GameObject FindPivot(GameObject gameObject, string pivotName)
    {
        // Depth-first search that returns the first object with the name, or null when none
        // matches.
        if(gameObject.name == pivotName)
        {
            return gameObject;
        }

        for(int i = 0; i < gameObject.transform.childCount; i++)
        {
            GameObject output = FindPivot(gameObject.transform.GetChild(i).gameObject, pivotName);
            if(output != null)
                return output;
        }

        return null;
    }

    void Update()
    {
        // The lookup repeats every frame until both knees are found; the ragdoll root is searched
        // only in those frames.
        if(_leftPivotObject == null || _rightPivotObject == null)
        {
            _leftPivotObject = FindPivot(gameObject, _pivotLeftName);
            _rightPivotObject = FindPivot(gameObject, _pivotRightName);

            CharacterModel model = gameObject.GetComponentInChildren(typeof(CharacterModel)) as CharacterModel;
            if(model != null)
            {
                Transform rootSeek = model.transform.FindChild(_ragdollRootName);
                if(rootSeek != null)
                {
                    _ragdollRoot = rootSeek.gameObject;
                }
            }
        }

        if(_ragdollRoot == null)
        {
            Debug.Log("_ragdollRoot == null");
        }

        if(_holder != null 
            && _leftPivotObject != null 
            && _rightPivotObject != null
            && _ragdollRoot != null
            && _leftPivotObject.rigidbody != null
            && _rightPivotObject.rigidbody != null)
             
        {
            //fix position and rotation
            Transform parent = _ragdollRoot.transform.parent;
            Vector3 lastPosition = _ragdollRoot.transform.position;

            // Setting parent keeps world pose, so detaching the root lets this object move to the
            // root's position without dragging the ragdoll along; then the root is attached again.
            _ragdollRoot.transform.parent = null;
            transform.position = lastPosition;
            _ragdollRoot.transform.parent = parent;

            Quaternion rotationOffset = Quaternion.AngleAxis(0.0f, _holder.transform.forward);

            GameObject targetPivoter = new GameObject();
            targetPivoter.transform.parent = _holder.transform;
            // A temporary anchor 0.3 below and 1.0 behind the holder in the holder's local axes,
            // tipped 90 degrees about X; one is created and destroyed each frame.
            targetPivoter.transform.localPosition = new Vector3(0, -0.3f, -1.0f);
            targetPivoter.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);

            _leftPivotObject.rigidbody.position = targetPivoter.transform.position + targetPivoter.transform.right * -0.2f;
            _leftPivotObject.transform.rotation = targetPivoter.transform.rotation;
            // The knees go 0.2 to either side of the anchor; a mass of 100000 and zero velocity
            // leave them barely moved by the other ragdoll bodies.
            _leftPivotObject.rigidbody.mass = 100000;
            _leftPivotObject.rigidbody.velocity = Vector3.zero;

            _rightPivotObject.rigidbody.position = targetPivoter.transform.position + targetPivoter.transform.right * 0.2f;
            _rightPivotObject.transform.rotation = targetPivoter.transform.rotation;

            _rightPivotObject.rigidbody.mass = 100000f;
            _rightPivotObject.rigidbody.velocity = Vector3.zero;

            Destroy(targetPivoter);
        }
    }

}
