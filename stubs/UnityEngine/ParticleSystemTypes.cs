// Stand-in for the particle helper types of the Unity engine (renderer, collision events, physics extensions, enums).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }
    public enum ParticleSystemOverlapAction { Ignore, Kill, Callback }
    public enum ParticleSystemSubEmitterType { Birth, Collision, Death, Trigger, Manual }
    /// <summary>
    /// Only InheritNothing is defined in this stub; Unity's enum also has flag values such as
    /// InheritEverything, InheritColor, InheritSize, InheritRotation, InheritLifetime and
    /// InheritDuration.
    /// </summary>
    public enum ParticleSystemSubEmitterProperties { InheritNothing = 0 }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale = 2f;
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 velocity { get; internal set; }
        public Component colliderComponent { get; internal set; }
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps) => ps.EventCount;
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents) => ps.GetEvents(go, collisionEvents);
        public static int GetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles) => ps.GetTrigger(type, particles);
        public static void SetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles) => ps.SetTrigger(type, particles);
    }
}
