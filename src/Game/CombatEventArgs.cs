/*
 * Bundles the details of one combat event: damage info, the attacking and victim objects, a
 * world-space destination and an untyped payload. Constructors that take a victim copy its
 * position at construction time into Destination and fall back to Vector3.zero when there is no
 * victim. Constructors that take a point leave Victim null.
 */
namespace Game
{
  using UnityEngine;
  using Game;

  public struct CombatEventArgs
  {
    /// <summary>
    /// Built through the victim constructor with both objects null, so Damage, Attacker, Victim and
    /// CustomData are null and Destination is Vector3.zero.
    /// </summary>
    public static readonly CombatEventArgs Empty = new CombatEventArgs(null, null);

    public DamageInfo Damage;
    public GameObject Attacker;
    public GameObject Victim;
    public Vector3 Destination;
    public object CustomData;

    public CombatEventArgs(GameObject attacker, GameObject victim)
    {
      this.Damage = null;
      this.Attacker = attacker;
      this.Victim = victim;
      this.Destination = victim != null ? victim.transform.position : Vector3.zero;
      this.CustomData = null;
    }

    public CombatEventArgs(GameObject attacker, Vector3 destination)
    {
      this.Damage = null;
      this.Attacker = attacker;
      this.Victim = null;
      this.Destination = destination;
      this.CustomData = null;
    }

    public CombatEventArgs(DamageInfo info, GameObject attacker, GameObject victim)
    {
      this.Damage = info;
      this.Attacker = attacker;
      this.Victim = victim;
      this.Destination = victim ? victim.transform.position : Vector3.zero;
      this.CustomData = null;
    }

    public CombatEventArgs(DamageInfo info, GameObject attacker, Vector3 destination)
    {
      this.Damage = info;
      this.Attacker = attacker;
      this.Victim = null;
      this.Destination = destination;
      this.CustomData = null;
    }
  }
}
