/*
 * Base for the jumper's game states. On entering, it finds the jumper object by name and caches
 * its transform, Animator, controller and the game manager for subclasses. It also adds an empty
 * LateUpdate hook that subclasses override.
 */
using DormeNix.Common.GameManager;

using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Jumper;

using UnityEngine;

namespace CubeJumper.Scripts.States
{
  public abstract class BaseJumperState : MonoState
  {
    protected Animator animationController;

    protected Transform jumperTransform;

    protected JumperMainController controller;

    protected CubeJumperGameManager gameManager;

    protected GameObject jumper;

    /// <summary>
    /// Subclasses call this before using the cached fields, because the lookups happen only here.
    /// </summary>
    public override void EnterState()
    {
      this.jumper = GameObject.Find(JumperTokens.GameObjectName).gameObject;
      this.jumperTransform = this.jumper.transform;
      this.animationController = this.jumper.GetComponent<Animator>();
      this.controller = jumper.GetComponent<JumperMainController>();
      this.gameManager = GameManagerController<CubeJumperGameManager>.Instance;

      base.EnterState();
    }

    public virtual void LateUpdate()
    {
    }
  }
}
