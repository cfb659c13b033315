/*
 * Turns the attached AudioSource's spectrum into 64 smoothed bands and shows them as the heights
 * of two rows of cubes. Start spawns 1024 cubes per row before any Update scales them. Each frame,
 * Update fills sample, MakeFrequencyBand folds it into targetFreqBand, and currentFreqBand eases
 * toward those targets.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioAnalyser : MonoBehaviour
{
    /// <summary>
    /// Its length sets both the spectrum resolution and the number of cubes in each row.
    /// </summary>
    private float[] sample = new float[1024];
    private AudioSource myAudioSource;

    [Header("Parent Box")]
    public Transform LeftParent;
    public Transform RightParent;

    public GameObject AudioCube;

    public float AngleRotate = 10;
    public float ScaleUp = 100;
    public float SpeedScale = 2.5f;

    private GameObject[] BoxSound1;
    private GameObject[] BoxSound2;

    void Start()
    {
        myAudioSource = GetComponent<AudioSource>();

        BoxSound1 = new GameObject[sample.Length];
        BoxSound2 = new GameObject[sample.Length];

        for (int i = 0; i < sample.Length; i++)
        {

            BoxSound1[i] = Instantiate(AudioCube, new Vector3(5, transform.position.y, i), Quaternion.identity, LeftParent);
            BoxSound2[i] = Instantiate(AudioCube, new Vector3(-5, transform.position.y, i), Quaternion.identity, RightParent);
        }

        // The parents are rotated after the cubes are placed at x = 5 and x = -5, so each row
        // swings about its parent's pivot in the opposite direction.
        LeftParent.localEulerAngles = new Vector3(0, -AngleRotate, 0);
        RightParent.localEulerAngles = new Vector3(0, AngleRotate, 0);
    }

    // Update is called once per frame
    void Update()
    {
        GetSpectrumData();
        MakeFrequencyBand();

        for (int i = 0; i < targetFreqBand.Length; i++)
            currentFreqBand[i] = Mathf.Lerp(currentFreqBand[i], targetFreqBand[i], Time.deltaTime * SpeedScale);

        for (int i = 0; i < sample.Length; i++)
        {
            // Cube i uses band i % 64, so the 64-band pattern repeats 16 times along each row;
            // cube 70 shows band 6.
            BoxSound2[i].transform.localScale = new Vector3(.8f, currentFreqBand[i % 64] * ScaleUp, .8f);
            BoxSound1[i].transform.localScale = new Vector3(.8f, currentFreqBand[i % 64] * ScaleUp, .8f);
        }

    }

    void GetSpectrumData()
    {
        myAudioSource.GetSpectrumData(sample, 0, FFTWindow.Blackman);
    }

    void MakeFrequencyBand()
    {
        int count = 0;
        int sampleCount = 1;
        int power = 0;

        for (int i = 0; i < 64; i++)
        {
            float avr = 0;

            // Bands widen at these indices: 16 bands of 1 bin, 16 of 2, 8 of 4, 8 of 6, 8 of 16
            // and 8 of 32, which uses 512 of the 1024 bins.
            if (i == 16 || i == 32 || i == 40 || i == 48 || i == 56)
            {
                power++;
                sampleCount = (int)Mathf.Pow(2, power);
                if (power == 3)
                {
                    sampleCount -= 2;
                }
            }

            for (int j = 0; j < sampleCount; j++)
            {
                avr += sample[count] * (count + 1);
                count++;
            }

            // Each bin is weighted by its index plus one, and the sum is divided by all bins read
            // so far, not the band's width: band 16 is (sample[16]*17 + sample[17]*18) / 18.
            avr /= count;

            targetFreqBand[i] = avr * 80;
        }
    }

    private float[] targetFreqBand = new float[64];
    private float[] currentFreqBand = new float[64];
}
