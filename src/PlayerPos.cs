using UnityEngine;

public class PlayerPos : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Set only once at startup. Later movement of this object never reaches the shaders.
        Shader.SetGlobalVector("playerPos", transform.position);
    }
}
