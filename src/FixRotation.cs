/*
 * While its particle system is emitting, sets the start rotation of new particles each frame to
 * this object's world rotation plus a fixed offset.
 */
using UnityEngine;

[AddComponentMenu("Base/Particle/FixRotation"), ExecuteInEditMode, RequireComponent(typeof(ParticleSystem))]
public class FixRotation : MonoBehaviour
{
    [Header("作者公众号“示例频道” v0.3")]
    public Vector3 rotation;
    ParticleSystem ps;
    ParticleSystem.Particle[] m_Particles;

    // Use this for initialization
    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        if (ps.isEmitting)
        {
            // Angles become radians for the curves. World simulation space keeps particles already
            // emitted from turning with the object.
            var pangle = transform.rotation.eulerAngles + rotation;
            var main = ps.main;
            main.startRotation3D = true;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            main.startRotationX = new ParticleSystem.MinMaxCurve(pangle.x * Mathf.Deg2Rad);
            main.startRotationY = new ParticleSystem.MinMaxCurve(pangle.y * Mathf.Deg2Rad);
            main.startRotationZ = new ParticleSystem.MinMaxCurve(pangle.z * Mathf.Deg2Rad);
        }
    }

}
