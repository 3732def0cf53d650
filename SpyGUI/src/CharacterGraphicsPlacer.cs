using UnityEngine;

public class CharacterGraphicsPlacer : MonoBehaviour
{
    public CharacterModel CharacterModel;
    private float yDistanceOfModel = -0.56f;

	// Use this for initialization
	void Start ()
    {
        if (CharacterModel != null)
        {
            GameObject model = Instantiate(CharacterModel.gameObject) as GameObject;
            model.transform.parent = transform;
            model.transform.localPosition = new Vector3(0f, yDistanceOfModel, 0f);
            model.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            model.transform.localScale = new Vector3(3f, 3f, 3f);

            Animator animator = gameObject.GetComponent<Animator>();
            Animator modelAnimator = model.GetComponent<Animator>();
            // This object's Animator now drives the clone's skeleton, so the clone's own Animator
            // is no longer needed.
            animator.avatar = modelAnimator.avatar;

            Destroy(GetComponent<Renderer>());
            Destroy(modelAnimator);
            // Destroy is deferred to the end of the frame, so the lines below still run.
            Destroy(this);

            CharacterGraphics cg = gameObject.AddComponent<CharacterGraphics>();
            cg.CharacterModel = model.GetComponent<CharacterModel>();
        }
        else
        {
            Debug.Log("(CharacterModel != null)");
        }
	}
}
