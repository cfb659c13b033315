/*
 * A scene-wide manager reached through the static Current, which Awake sets. The three spawn
 * methods create the enemy prefab at one side's spawner and pass that side's aim and exit points
 * to its T_RexScript. UpdateScore adds points, refreshes the score text and switches robot
 * animator states when the total reaches set values.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Holds the last instance to run Awake and stays null until one has.
    /// </summary>
    private static GameManager current;

    public static GameManager Current
    {
        get
        {
            return current;
        }
    }

    [Header("Ennemies")]
    public GameObject Ennemies;


    [Header("Right")]
    public Transform RightSpawner;
    public Transform RightTargetPos;
    public Transform RightTargetEscapePos;
    public Transform RightTargetBullet;

    [Header("Left")]
    public Transform LeftSpawner;
    public Transform LeftTargetPos;
    public Transform LeftTargetEscapePos;
    public Transform LeftTargetBullet;

    [Header("Top")]
    public Transform TopSpawner;
    public Transform TopTargetPos;
    public Transform TopTargetEscapePos;
    public Transform TopTargetBullet;

    [Header("Scoring")]
    public Text ScoringText;
    public int ScoringValue;

    [Header("Robot")]
    public Animator RobotAnimator;

    [Header("VFX")]
    public float RoadSpeed = 10;

    public AudioClip LetsFuck;



    void Awake()
    {
        current = this;
    }

    public void SpawnToTheRight()
    {
        GameObject InstantiatedEnnemies = Instantiate(Ennemies, RightSpawner.position, Quaternion.identity);
        // The prefab must carry a T_RexScript. The bullet target is passed as a Transform, so the
        // enemy aims at its live position.
        InstantiatedEnnemies.GetComponent<T_RexScript>().SetTargetPos(RightTargetPos.position, RightTargetEscapePos.position,RightTargetBullet);
    }

    public void UpdateScore(int ScoreAdd)
    {
        ScoringValue += ScoreAdd;

        ScoringText.text = "" + ScoringValue ;

        // These equality tests fire only when the total lands exactly on a value; at 200 points
        // per kill, 6000 comes on the 30th kill and 24000 on the 120th.
        if(ScoringValue==6000)
        {
            RobotAnimator.SetBool("S1", true);

        }

        if (ScoringValue == 12000)
        {
            RobotAnimator.SetBool("S2", true);
        }

        if (ScoringValue == 18000)
        {
            RobotAnimator.SetBool("S3", true);
        }
        if (ScoringValue == 24000)
        {
            RobotAnimator.SetBool("S4", true);
            // This needs an AudioSource on the same object.
            GetComponent<AudioSource>().PlayOneShot(LetsFuck);
        }
    }

    public void SpawnToTheLeft()
    {
        GameObject InstantiatedEnnemies = Instantiate(Ennemies, LeftSpawner.position, Quaternion.identity);
        InstantiatedEnnemies.GetComponent<T_RexScript>().SetTargetPos(LeftTargetPos.position, LeftTargetEscapePos.position, LeftTargetBullet);
    }

    public void SpawnToTheTop()
    {
        GameObject InstantiatedEnnemies = Instantiate(Ennemies, TopSpawner.position, Quaternion.identity);
        InstantiatedEnnemies.GetComponent<T_RexScript>().SetTargetPos(TopTargetPos.position, TopTargetEscapePos.position, TopTargetBullet);
    }


}
