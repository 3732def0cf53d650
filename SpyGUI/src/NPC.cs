/*
 * Drives non-player characters. Each FixedUpdate looks for an enemy in a fan of rays and keeps it
 * as FollowingObject until it dies, then gives control to the AIComponent on this object that
 * reports the highest priority. Those components steer through the public AI interface, which
 * follows a throttled NavMesh path corner by corner. Start arms enemy-team characters, and
 * OnDeath, called by CharacterDeathController, speaks a random line.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPC : MonoBehaviour 
{
    public WeaponId StartWeapon = WeaponId.Pistol;
    public Character Character { get; private set; }

    #region AI
    #region Path Information
    int _pathCornerLastIndex = 0;
    NavMeshPath _navMeshPath = null;
    int _tickAfterLastPathCalculation = 0;

    public bool ArrivedToTarget { get; set; }
	#endregion

    public GameObject FollowingObject { get; set; } //set with Target Enemy or X position

    private GameObject _circleObject; 
    public float ViewAngle = 90.0f;
    public float MaxViewDistance = 8.0f;

    /// <summary>
    /// Collected once in Start, so components added later are not consulted.
    /// </summary>
    private List<AIComponent> _aiComponents = null;
    private AIComponent _decidedAIComponent = null;

    public bool Alarmed { get; set; }

    #endregion

    void Start () 
    {
        _aiComponents = new List<AIComponent>();
        _aiComponents.AddRange(gameObject.GetComponents<AIComponent>());

        ArrivedToTarget = true;
        Alarmed = false;
   
        Character = GetComponent<Character>();
        FollowingObject = null;

        _navMeshPath = new UnityEngine.NavMeshPath();

        // A child named Circle must exist, or this line throws.
        _circleObject = transform.FindChild("Circle").gameObject;

        if(Character.Team == Team.EnemyTeam)
        {
            // Ammo is 20 for the pistol and shotgun and 60 for the SMG; Sniper adds no weapon.
            switch (StartWeapon)
            {
                case WeaponId.Pistol:
                    Character.AddWeapon<Pistol>(20);
                    break;
                case WeaponId.Smg:
                    Character.AddWeapon<Smg>(60);
                    break;
                case WeaponId.Shotgun:
                    Character.AddWeapon<Shotgun>(20);
                    break;
                case WeaponId.Sniper:
                    break;
                default:
                    break;
            }
        }
        else
        {
            _circleObject.SetActive(false);
        }
    }


	void FixedUpdate () 
    {
        // Alarmed is true only in ticks where an enemy is in sight, while FollowingObject persists
        // after the enemy leaves view.
        Alarmed =  false;
        Character enemySeek = FindEnemyAtSight();
        if(enemySeek != null)
        {
            FollowingObject = enemySeek.gameObject;
            Alarmed = true;
        }

        if(FollowingObject != null)
        {
            // FollowingObject must carry a Character, since its IsLiving is read without a null
            // check.
            if(!FollowingObject.GetComponent<Character>().IsLiving)
            {
                FollowingObject = null;
            }
        }



        //AI
        _tickAfterLastPathCalculation++;
        Decide();
        DoJob();
	}

    #region AI
    void Decide()
    {
        AIComponent decidedAIComponent = null;
        int maxDecidedPriority = 0;

        foreach(AIComponent aiComponent in _aiComponents)
        {
            // Only a priority above zero can win, and ties keep the earliest component. Example:
            // priorities 3, 5, 5 choose the second.
            int aiPriority = aiComponent.Decide();
            if(aiPriority > maxDecidedPriority)
            {
                maxDecidedPriority = aiPriority;
                decidedAIComponent = aiComponent;
            }
        }

        //if decided component is changed
        if(_decidedAIComponent != null
            && _decidedAIComponent != decidedAIComponent)
        {
            // A switch ends the old job first; when no component wins, the old job still ends and
            // DoJob runs nothing.
            _decidedAIComponent.EndJob();
        }

        // BeginJob runs only when the winner changes, not on every tick it stays chosen.
        if(decidedAIComponent != null && decidedAIComponent != _decidedAIComponent)
        {
            decidedAIComponent.BeginJob();
        }

        _decidedAIComponent = decidedAIComponent;
    }

    void DoJob()
    {
        if(_decidedAIComponent != null)
        {
            _decidedAIComponent.DoJob();
        }
    }

    #region AI Interface

    public void MoveToTarget()
    {
        // A corner counts as reached within 1 unit in 3D, and at most one corner is passed per
        // call; steering uses only the XZ direction. Past the last corner, or with an empty path,
        // the target counts as reached, but movement is not stopped here.
        if(_navMeshPath.corners.Length > 0 && _pathCornerLastIndex < _navMeshPath.corners.Length)
        {
            if(Vector3.Magnitude(transform.position - _navMeshPath.corners[_pathCornerLastIndex]) < 1.0f)
            {
                _pathCornerLastIndex++;
            }

            if(_pathCornerLastIndex < _navMeshPath.corners.Length)
            {
                Vector3 diff = _navMeshPath.corners[_pathCornerLastIndex] - transform.position;
                Vector2 direction = new Vector2(diff.x, diff.z);
                Character.SetMoveDirection(direction.normalized);
            }
            else
            {
                this.ArrivedToTarget = true;
            }
        }
        else
        {
            this.ArrivedToTarget = true;
        }
    }

    //WARNING - It will return dead body if it exist. You must check if Character is dead or living
    public Character FindEnemyAtSight(Character specialCheck = null, bool checkCorpse = false)
    {
        if(Character.Team != Team.Neutral)
        {
            // Fifteen rays start at -ViewAngle/2 and step by ViewAngle/15. At 90 degrees they
            // cover -45 to +39, so the +45 edge is never cast.
            Vector2 startViewDirection = SpyMath.TurnVector2(Character.CurrentDirection, -ViewAngle * 0.5f * Mathf.Deg2Rad);
            for(int i = 0; i < 15; i++)
            {
                Vector2 viewDirection = SpyMath.TurnVector2(startViewDirection, (ViewAngle / 15) * i * Mathf.Deg2Rad);
                Vector3 start = new Vector3(viewDirection.x, 0.0f, viewDirection.y);

                Vector3 position = transform.position + new Vector3(0.0f, 0.5f, 0.0f);
                Debug.DrawLine(position + start * 0.02f, position + start * MaxViewDistance);

                Ray ray = new Ray(position + start * 0.02f, start);
                RaycastHit hit;

                // Each ray stops at its first collider, so anything behind another object goes
                // unseen; subtracting the 0.02 start offset keeps the reach at MaxViewDistance.
                if(Physics.Raycast(ray, out hit, MaxViewDistance - 0.02f))
                {
                    Character character = hit.collider.GetComponent<Character>();
                    if(character != null)
                    {
                        // In corpse mode the first dead character of any team is returned and
                        // living ones are skipped, so the enemy checks below never run.
                        if(checkCorpse)
                        {
                            if(!character.IsLiving)
                            {
                                return character;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        if(Character.IsEnemyOf(character))
                        {
                            if(!character.OnSafeZone && character.IsLiving)
                            {
                                // With specialCheck set, only that character is returned and other
                                // enemies are passed over.
                                if(specialCheck != null)
                                {
                                    if(character == specialCheck)
                                    {
                                        return character;
                                    }
                                }
                                else
                                {
                                    return character;
                                }
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    public void ClearPathInfo()
    {
        // Past the 25 tick wait, so the next CalculatePathToNewTarget calculates at once.
        _tickAfterLastPathCalculation = 26;
        // With an empty path, MoveToTarget reports arrival on its next call.
        _pathCornerLastIndex = 1;
        _navMeshPath = new UnityEngine.NavMeshPath();
    }

    public void CalculatePathToNewTarget(Vector3 target)
    {
        ArrivedToTarget = false;
        // Throttled to one calculation per 26 FixedUpdate ticks; calls in between only clear
        // ArrivedToTarget and keep the old path. Index 1 skips the first corner, which is the
        // start position.
        if (_tickAfterLastPathCalculation > 25)
        {
            //new target position
            NavMesh.CalculatePath(transform.position, target, -1, _navMeshPath);
            _tickAfterLastPathCalculation = 0;
            _pathCornerLastIndex = 1;
        }
    }
	#endregion

    #endregion

    void OnCollisionEnter(Collision collision)
    {
        Character character = collision.collider.GetComponent<Character>();
        // Bumping into an enemy outside a safe zone makes it the target even if no ray saw it.
        if (character != null && !character.OnSafeZone && character.IsEnemyOf(Character))
        {
            FollowingObject = character.gameObject;
        }
    }

    void OnDrawGizmos()
    {
        // The path exists only after Start, so corners are drawn only in play mode.
        if (Application.isPlaying)
        {
            for (int i = 0; i < _navMeshPath.corners.Length; i++)
            {
                Gizmos.DrawCube(_navMeshPath.corners[i], new Vector3(1.0f, 1.0f, 1.0f));
            }
        }
    }

	void OnGUI () 
    {
	}

    #region AI - Speech
    public void OnDeath()
    {
        Debug.Log("OnDeath");
        Character.Speak(GetDeathText(), 2.0f);
    }

    static string GetDeathText()
    {
        string text = string.Empty;
        // The int overload excludes 4, so values run from 0 to 3 and the default case takes 3.
        int rand = Random.Range(0, 4);

        switch (rand)
        {
            case 0:
                text = "damn";
                break;
            case 1:
                text = "fuck ya";
                break;
            case 2:
                text = "argh";
                break;
            default:
                text = "omg";
                break;
        }

        return text;
    }
    #endregion
}
