/*
 * Declares the message interfaces components use to call one another through ExecuteEvents. Each
 * interface extends IEventSystemHandler, which ExecuteEvents.Execute requires of its handler type,
 * and has exactly one method for the sender's delegate to call. Senders name that method in their
 * delegates, so renaming it or changing its parameters has to be matched at every Execute call for
 * that interface.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The project's message interfaces, sent with ExecuteEvents.Execute to every component of the
/// target object that implements them.
/// </summary>
public interface DamageMessage : IEventSystemHandler
{
    void Damage(float damage);
}

public interface SpawnMessage : IEventSystemHandler
{
    void OnSpawned();
}

public interface DeSpawnMessage : IEventSystemHandler
{
    void OnDespawned();
}

public interface PRecieveMessage : IEventSystemHandler
{
    void SetVelocity(Vector3 vec, Vector3 ang);
}

public interface DespawnRecieveMessage : IEventSystemHandler
{
    void DoDespawn();
}

public interface DeathRecieveMessage : IEventSystemHandler
{
    void Death();
}

public interface OnDeathMessage : IEventSystemHandler
{
    void OnDeath();
}

public interface FloatMessage : IEventSystemHandler
{
    void ReceiveFloat(float value);
}

public interface PathMessage : IEventSystemHandler
{
    void SetPath(Vector3[] path);
}

public interface WireMessage : IEventSystemHandler
{
    void SetWire(Transform value, float f);
}

public interface InvisibleRecieveMessage : IEventSystemHandler
{
    void Invisible();
}

public interface ScorePopupEvent : IEventSystemHandler
{
    void SetText(long score);
}
