/*
 * Drives one enemy. It eases toward a jittered point near its side's target while facing the
 * bullet target, fires a single bullet after TimeBeforeShoot, waits TimeBeforeReturn, then moves
 * along escapeDir until TimeBeforeDespawn runs out. A reflected bullet lowers Life; at zero the
 * enemy spins and falls, slides toward negative z at a pace taken from GameManager.RoadSpeed, and
 * is destroyed past z = -100. SetTargetPos must run before the first Update, and GameManager calls
 * it right after Instantiate.
 */
using UnityEngine;

public class T_RexScript : MonoBehaviour
{

    [Header("Life gesture")]
    public int Life = 1;

    [Header("Movement Gesture")]
    public float SpeedMovement = 2;
    public float ErrorPos = 5;
    public float TimeBeforeReturn = 8;
    public float TimeBeforeDespawn = 8;

    [Header("Shoot Gesture")]
    public float TimeBeforeShoot = 3;


    [Header("Dead")]
    public float SpeedRotate = 10;
    private float accelerationFall = 0.0981f;
    private Vector3 escapeDir;

    [Header("VFX")]
    public GameObject DeadParticle;
    public ParticleSystem DeadFallingParticle;
    public ParticleSystem ShootParticle;

    [Header("Sound")]
    public AudioClip ShootSound;
    public AudioSource MySource;

    public GameObject Bullet;

    public Transform BulletSpawnPos;

    private Vector3 targetPosition;
    private Transform targetBulletTransform;
    private float timeBeforeShoot;

    private bool hasShooted = false;
    private float speedRotateAcceleration = 0;

    private bool dead = false;

    private float randomModifire = 0;

    public void SetTargetPos(Vector3 TargetPos,Vector3 EscapePos,Transform TargetBullet)
    {
        // Each axis gets a random offset between -ErrorPos and ErrorPos, so with ErrorPos 5 the
        // point lies in a 10-unit cube around TargetPos.
        targetPosition = new Vector3(TargetPos.x + Random.Range(ErrorPos, -ErrorPos), TargetPos.y + Random.Range(ErrorPos, -ErrorPos), TargetPos.z + Random.Range(ErrorPos, -ErrorPos));
        // By default Translate moves along local axes, so this half-unit step follows the enemy's
        // rotation. For example, TargetPos (0,0,10) and EscapePos (0,0,20) give (0,0,-0.5).
        escapeDir = (TargetPos - EscapePos).normalized*0.5f;   
        
        targetBulletTransform = TargetBullet;

    }

    // Start is called before the first frame update
    void Start()
    {
        timeBeforeShoot = TimeBeforeShoot;
        randomModifire = Random.Range(-5f, 5f);
    }

    // Update is called once per frame
    void Update()
    {
        if (dead)
        {
            if(transform.position.y > -1.5f)
            {
                // Spin speed grows by 10 per second until it reaches SpeedRotate.
                speedRotateAcceleration += Time.deltaTime * 10;
                speedRotateAcceleration = Mathf.Min(speedRotateAcceleration, SpeedRotate);

                transform.eulerAngles =new Vector3(transform.eulerAngles.x+ Mathf.Sin(Time.deltaTime*randomModifire) * speedRotateAcceleration, transform.eulerAngles.y + Mathf.Cos(Time.deltaTime * randomModifire) * speedRotateAcceleration, transform.eulerAngles.z);
                // The fall and drift are applied per frame and are not scaled by deltaTime. The
                // drop starts at 0.0981 and grows by 0.001 each frame.
                transform.position = new Vector3(transform.position.x, transform.position.y- accelerationFall, transform.position.z-GameManager.Current.RoadSpeed * 0.01f);
                accelerationFall += 0.001f;

               
            }
            else
            {
                // Below y = -1.5 the enemy drifts ten times faster; with RoadSpeed 10 that is 1
                // unit per frame.
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - GameManager.Current.RoadSpeed * 0.1f);

                if(transform.position.z < -100)
                Destroy(gameObject);
            }


        }
        else
        {
            if (hasShooted)
            {
                // These public timers are counted down in place, so each instance uses up its own
                // inspector values.
                TimeBeforeReturn -= Time.deltaTime;

                if (TimeBeforeReturn <= 0)
                {
                    transform.Translate(escapeDir);

                    TimeBeforeDespawn -= Time.deltaTime;

                    if (TimeBeforeDespawn <= 0)
                    {
                        Instantiate(DeadParticle, transform.position, Quaternion.identity);
                        Destroy(gameObject);
                    }
                }

            }
            else
            {
                // The enemy covers a fraction of the remaining distance each frame, so it slows as
                // it nears the target.
                transform.position = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * SpeedMovement);

                Vector3 Dir = (targetBulletTransform.position - transform.position);
                transform.rotation = Quaternion.LookRotation(Dir);

                timeBeforeShoot -= Time.deltaTime;

                if (timeBeforeShoot <= 0 && !hasShooted)
                {
                    hasShooted = true;

                    MySource.PlayOneShot(ShootSound);

                    // The bullet takes this rotation, so it flies along the aim toward
                    // targetBulletTransform.
                    Instantiate(Bullet, BulletSpawnPos.transform.position, transform.rotation);

                    ShootParticle.Play();

                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.layer == 9)
        {
            // Layer-9 objects must carry a Bullet. Only reflected bullets do damage, so the
            // enemy's own outgoing shot does not hurt it.
            if (other.GetComponent<Bullet>().HasBeenReflect)
            {
                Life -= 1;

                if (Life <= 0)
                {
                    Instantiate(DeadParticle, transform.position, Quaternion.identity);
                    DeadFallingParticle.Play();
                    dead = true;

                    GameManager.Current.UpdateScore(200);


                }
            }
        }
    }
}
