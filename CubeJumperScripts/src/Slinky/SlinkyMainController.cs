/*
 * Builds a slinky-like body from feet, spine rings, a head and an empty part above the head,
 * starting on a cube, and moves it from cube to cube. Each completed move reverses the body-part
 * order and the upright flag. A move may first turn toward the target and hop: the rotate and hop
 * behaviours lead to OnRotateToTargetComplete and OnHopComplete, and the slinking behaviour does
 * the move and ends in OnSlinkingComplete. While idle, Update picks the next cube toward the
 * jumper's cube, through a group connection when the two are in different groups. On never-ending
 * levels, once either end of a move is ripped away, the event horizon behaviour is switched on and
 * Update and OnHopComplete start no further moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DormeNix.Common.GameManager;

using CubeJumper.Scripts;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Jumper;

using UnityEngine;

using CubeJumper.Scripts.LevelXml;

namespace CubeJumper.Scripts.Slinky
{
  public class SlinkyMainController : MonoBehaviour
  {
    GameObject feet;

    /// <summary>
    /// Rings are created bottom to top, so index 0 sits nearest the feet.
    /// </summary>
    GameObject[] spine;

    GameObject hands;

    /// <summary>
    /// A bare object placed EmptySpacing above the head; it is parts[0] while upright.
    /// </summary>
    GameObject emptyAboveHead;

    /// <summary>
    /// Starts as empty part, head, spine rings from top to bottom, then feet, and is reversed after
    /// each completed move along with isUpRight.
    /// </summary>
    SlinkyBodyPart[] parts;

    /// <summary>
    /// Set once in CreateSlinky to (0, -0.75, -0.1), the step from the hands back to the feet.
    /// </summary>
    Vector3 upRightHandsOffset;

    Vector3 feetToGroundOffset;

    Vector3 upRightHeadToGroundOffset;

    Vector3 upsideDownHeadToGroundOffset;

    Vector3 upRightHandToGroundOffset;

    /// <summary>
    /// Also flips the up vector used by GetLookAtRotation.
    /// </summary>
    bool isUpRight;

    /// <summary>
    /// Set by StartSlinkProcess and StartGroupJump, and cleared when a move completes or is
    /// abandoned; while set, Update picks no new cube.
    /// </summary>
    bool isSlinking;

    float slinkTime;

    float rotateTime;

    float hopTime;

    AudioSource[] audioSources;

    /// <summary>
    /// When true, Update never starts a move by itself.
    /// </summary>
    bool isTesting;

    bool isGroupJump;

    SlinkingBehaviour slinkingBehaviour;

    RotateToTargetBehaviour rotateBehaviour;

    HopBehaviour hopBehaviour;

    SlinkyEventHorizonBehaviour eventHorizonBehaviour;

    /// <summary>
    /// Kept across the rotate and hop so that OnHopComplete knows where to move.
    /// </summary>
    BaseCube nextTargetCube;
    /// <summary>
    /// Only set on never-ending levels; a null cube counts as still valid, so it never triggers the
    /// event horizon.
    /// </summary>
    NeverEndingScoringCube currentNeverEndingCube;
    NeverEndingScoringCube targetNeverEndingCube;

    /// <summary>
    /// Reused buffer that ActiveGroup.Path fills by ref; Awake replaces it with one of capacity 32.
    /// </summary>
    List<BaseCube> path = new List<BaseCube>();

    public bool IsUpRight
    {
      get
      {
        return isUpRight;
      }
    }

    public bool IsSlinking
    {
      get
      {
        return isSlinking;
      }
    }

    public bool IsGroupJump
    {
      get
      {
        return isGroupJump;
      }
    }

    public float SlinkTime
    {
      get
      {
        return slinkTime;
      }
      set
      {
        slinkTime = value;
      }
    }

    public float RotateTime
    {
      get
      {
        return rotateTime;
      }
      set
      {
        rotateTime = value;
      }
    }

    public float HopTime
    {
      get
      {
        return hopTime;
      }
      set
      {
        hopTime = value;
      }
    }

    public Vector3 FeetToGroundOffset
    {
      get
      {
        return feetToGroundOffset;
      }
    }

    public Vector3 UpRightHandsOffset
    {
      get
      {
        return upRightHandsOffset;
      }
    }

    /// <summary>
    /// How far the head sits below the part above it; flipping from upright, the head lands this
    /// far above the part that lands first.
    /// </summary>
    public Vector3 UpRightHeadToGroundOffset
    {
      get
      {
        return upRightHeadToGroundOffset;
      }
    }

    /// <summary>
    /// How far the head sits above the top spine ring; flipping back upright, the head lands this
    /// far above that ring.
    /// </summary>
    public Vector3 UpsideDownHeadToGroundOffset
    {
      get
      {
        return upsideDownHeadToGroundOffset;
      }
    }

    /// <summary>
    /// The height above a cube's target that the empty part lands at when the body flips upside
    /// down, so that the head lands resting on the cube.
    /// </summary>
    public Vector3 UpRightHandToGroundOffset
    {
      get
      {
        return upRightHandToGroundOffset;
      }
    }

    List<SlinkyGroupConnection> groupConnections;

    void Awake()
    {
      this.audioSources = this.GetComponents<AudioSource>();

      this.hopBehaviour = GetComponent<HopBehaviour>();
      this.rotateBehaviour = GetComponent<RotateToTargetBehaviour>();
      this.slinkingBehaviour = GetComponent<SlinkingBehaviour>();
      this.eventHorizonBehaviour = GetComponent<SlinkyEventHorizonBehaviour>();

      // Rotate and hop stay off until StartSlinkProcess and OnRotateToTargetComplete enable them.
      this.hopBehaviour.enabled = false;
      this.rotateBehaviour.enabled = false;

      this.path = new List<BaseCube>(32);
    }

    public void SetGroupConnections(List<SlinkyGroupConnection> connections)
    {
      this.groupConnections = connections;
    }

    public void StartSlinkProcess(BaseCube targetCube)
    {
      // The target is moved to the head's height so the dot product measures only horizontal
      // heading.
      Vector3 position = new Vector3(targetCube.transform.position.x, this.transform.position.y, targetCube.transform.position.z);

      float dot = Vector3.Dot(this.transform.forward, (position - this.transform.position).normalized);

      bool needsToRotate = true;

      // Upright and facing the target (dot above 0.9, within about 26 degrees), or upside down and
      // facing away, the move can start without turning.
      if (dot > .9f && isUpRight || dot < -.9f && !isUpRight)
      {
        needsToRotate = false;
      }

      isSlinking = true;
      this.nextTargetCube = targetCube;

      // Never-ending cubes are tracked so the event horizon can start if either end of the move
      // is ripped away, through the rotate and hop as well.
      if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
      {
        // The slinking behaviour's StartCube is the cube the body is on now.
        currentNeverEndingCube = slinkingBehaviour.StartCube as NeverEndingScoringCube;
        targetNeverEndingCube = targetCube as NeverEndingScoringCube;
      }

      if (needsToRotate)
      {
        this.rotateBehaviour.LookAtTarget = this.nextTargetCube.ActiveTarget.transform.position;
        this.rotateBehaviour.enabled = true;
      }
      else
      {
        // Already lined up: the move starts at once from the current cube, skipping rotate and
        // hop.
        this.slinkingBehaviour.StartMove(slinkingBehaviour.StartCube, targetCube);
      }
    }

    /// <summary>
    /// Must run before the other members are used, because it creates the parts, spine and hands
    /// and records the offsets. It stacks the body upward from the top of currentCube and starts
    /// the first move toward targetCube at once.
    /// </summary>
    public void CreateSlinky(BaseCube currentCube, BaseCube targetCube, bool isTesting)
    {
      this.isTesting = isTesting;

      Vector3 position = currentCube.ActiveTarget.transform.position;

      GameObject feetResource = Resources.Load(SlinkyToken.FeetPrefabPath) as GameObject;

      feet = Instantiate(feetResource);
      feet.name = SlinkyToken.FeetPrefabPath;

      var renderer = feet.GetComponent<Renderer>();

      // Lifting by half the feet's height rests their bottom on the target, so feetToGroundOffset
      // becomes (0, -half height, 0).
      position.y += renderer.bounds.size.y * .5f;
      feet.transform.position = position;

      feetToGroundOffset = currentCube.ActiveTarget.transform.position - position;

      // The first ring sits one SpineSpacing above the feet, and each later ring one more.
      position.y += SlinkyToken.SpineSpacing;

      spine = new GameObject[SlinkyToken.SpineCount];

      for (int s = 0; s < SlinkyToken.SpineCount; s++)
      {
        GameObject spineResource = Resources.Load(SlinkyToken.SpinePrefabPath) as GameObject;

        spine[s] = Instantiate(spineResource);
        spine[s].transform.position = position;
        spine[s].name = string.Format(SlinkyToken.SpineNameFormat, s);
        position.y += SlinkyToken.SpineSpacing;
      }

      position.y += SlinkyToken.ExtraHeadSpacing;
      this.transform.position = position;
      // After the loop, position is one spacing above the top ring plus ExtraHeadSpacing, so this
      // offset is (0, SpineSpacing + ExtraHeadSpacing, 0).
      upsideDownHeadToGroundOffset = position - spine[spine.Length - 1].transform.position;

      position.y += SlinkyToken.EmptySpacing;
      // The empty part is EmptySpacing above the head, so this offset is (0, EmptySpacing, 0).
      upRightHeadToGroundOffset = position - this.transform.position;
      // Upside down the head rests on the cube, half its height up, with the empty part below it.
      upRightHandToGroundOffset = new Vector3(0, GetComponent<Renderer>().bounds.size.y * .5f, 0) - upRightHeadToGroundOffset;

      this.emptyAboveHead = new GameObject();
      this.emptyAboveHead.transform.position = position;
      this.emptyAboveHead.name = SlinkyToken.EmptyAboveHeadName;

      // Ten slots hold the empty part, the head, SpineCount rings and the feet, so they fit
      // exactly only when SpineCount is seven.
      parts = new SlinkyBodyPart[10];

      for (int p = 0; p < parts.Length; p++)
      {
        parts[p] = new SlinkyBodyPart();
      }

      this.parts[0].Transform = this.emptyAboveHead.transform;
      this.parts[0].Type = SlinkyPartType.Empty;

      this.parts[1].Transform = this.transform;
      this.parts[1].Type = SlinkyPartType.Head;

      int partsIndex = 2;

      // Spine is walked backward so the ring just under the head comes right after it.
      for (int s = spine.Length - 1; s > -1; s--)
      {
        this.parts[partsIndex].Transform = spine[s].transform;
        this.parts[partsIndex].Type = SlinkyPartType.Spine;
        partsIndex++;
      }

      this.parts[partsIndex].Transform = feet.transform;
      this.parts[partsIndex].Type = SlinkyPartType.Feet;

      this.isUpRight = true;

      // isUpRight is set first so that the rotation uses world up.
      Quaternion rotation = GetLookAtRotation(targetCube.ActiveTarget.transform.position);
      for (int p = 0; p < parts.Length; p++)
      {
        parts[p].Transform.rotation = rotation;
      }

      GameObject handsResource = Resources.Load(SlinkyToken.HandsPrefabPath) as GameObject;
      hands = Instantiate(handsResource);

      Vector3 handsPosition = feet.transform.position;

      handsPosition.y += .75f;
      handsPosition.z += .1f;

      upRightHandsOffset = feet.transform.position - handsPosition;

      hands.transform.position = handsPosition;
      hands.transform.rotation = rotation;

      hands.name = SlinkyToken.HandsPrefabPath;

      // The tracked cubes are set before the event horizon parts are set and before the first move
      // starts.
      if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
      {
        currentNeverEndingCube = currentCube as NeverEndingScoringCube;
        targetNeverEndingCube = targetCube as NeverEndingScoringCube;
      }

      if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
      {
        eventHorizonBehaviour.SetParts();
      }

      slinkingBehaviour.StartMove(currentCube, targetCube);
    }

    internal SlinkyBodyPart[] GetBodyParts()
    {
      return this.parts;
    }

    public GameObject GetHands()
    {
      return this.hands;
    }

    /// <summary>
    /// Flattens the target to the head's height and uses world down as the up vector when upside
    /// down, so the body faces the target in either pose.
    /// </summary>
    public Quaternion GetLookAtRotation(Vector3 target)
    {
      Vector3 position = new Vector3(target.x, this.transform.position.y, target.z);
      Vector3 direction = position - this.transform.position;

      float mul = this.isUpRight ? 1 : -1;

      return Quaternion.LookRotation(direction, Vector3.up * mul);
    }

    /// <summary>
    /// Gives each part a start delay so the parts move one after another. For example, with
    /// singlePartTime 0.5, totalTime 1.5 and ten parts, each step is 0.1 and the offsets are 0,
    /// 0.1, up to 0.9.
    /// </summary>
    public float[] CalculateTimeOffsets(float singlePartTime, float totalTime)
    {
      float timeMinusStaticTime = totalTime - singlePartTime;
      float divideTimeIntoThisMany = timeMinusStaticTime / parts.Length;
      float[] timeOffsets = new float[parts.Length];

      float accruedTime = 0;
      for (int t = 0; t < parts.Length; t++)
      {
        timeOffsets[t] = accruedTime;

        accruedTime += divideTimeIntoThisMany;
      }

      return timeOffsets;
    }

    internal void OnRotateToTargetComplete()
    {
      this.hopBehaviour.enabled = true;
    }

    /// <summary>
    /// The hop ends the turn-in-place. The move is made only if it is still allowed and no tracked
    /// cube has gone; otherwise isSlinking is cleared so Update can choose again.
    /// </summary>
    internal void OnHopComplete()
    {
      if (this.slinkingBehaviour.CheckIfMoveCanBeMade(this.nextTargetCube) && !CheckIfEventHorizonShouldBeStarted())
      {
        this.slinkingBehaviour.StartMove(this.slinkingBehaviour.StartCube, nextTargetCube);
      }
      else
      {
        this.isSlinking = false;
      }
    }

    /// <summary>
    /// The cube just reached becomes the current tracked cube; clearing the target leaves only that
    /// cube able to start the event horizon.
    /// </summary>
    internal void OnSlinkingComplete()
    {
      if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
      {
        currentNeverEndingCube = slinkingBehaviour.TargetCube as NeverEndingScoringCube;
        targetNeverEndingCube = null;
      }

      Array.Reverse(this.parts);
      this.isUpRight = !this.isUpRight;
      this.isSlinking = false;
    }

    /// <summary>
    /// Pitch falls linearly from 2.1 to 0.5 as time goes from 0 to 2 (endTime minus startTime). For
    /// example, time 1 gives progress 0.5 and pitch 1.3; any time of 2 or more holds at 0.5.
    /// </summary>
    internal void PlaySlinkSoundEffect(float time)
    {
      Vector3 start = new Vector3(2.1f, 0, 0);
      Vector3 end = new Vector3(.5f, 0, 0);

      float startTime = .5f;
      float endTime = 2.5f;

      float pitchProgress = (Mathf.Clamp01(time / (endTime - startTime)));

      this.audioSources[0].pitch = Vector3.Lerp(start, end, pitchProgress).x;
      GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.audioSources[0], 1f);
    }

    /// <summary>
    /// Once the event horizon is enabled this keeps returning true, so the check latches and stops
    /// all later moves.
    /// </summary>
    internal bool CheckIfEventHorizonShouldBeStarted()
    {
      if (this.eventHorizonBehaviour.enabled)
      {
        return true;
      }

      if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
      {
        if (!CheckIfNeverEndingCubeIsStillValid(currentNeverEndingCube) || !CheckIfNeverEndingCubeIsStillValid(targetNeverEndingCube))
        {
          this.eventHorizonBehaviour.enabled = true;
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Checks only the current cube, for callers that care whether the cube under the body is gone.
    /// </summary>
    internal bool CheckIfEventHorizonOnCurrentCubeShouldBeStarted()
    {
      if (eventHorizonBehaviour.enabled)
      {
        return true;
      }

      if (!CheckIfNeverEndingCubeIsStillValid(currentNeverEndingCube))
      {
        eventHorizonBehaviour.enabled = true;
        return true;
      }

      return false;
    }

    /// <summary>
    /// A missing cube counts as valid, so nothing fires when no never-ending cube is tracked.
    /// </summary>
    bool CheckIfNeverEndingCubeIsStillValid(NeverEndingScoringCube cube)
    {
      if (cube != null)
      {
        if (cube.gameObject == null || cube.HasBeenRippedAway)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Each frame, when idle and not testing, this chooses at most one next cube and starts a move
    /// toward it.
    /// </summary>
    void Update()
    {
      if (CheckIfEventHorizonShouldBeStarted())
      {
        return;
      }

      if (!isTesting && !isSlinking)
      {
        BaseCube nextCube = null;
        isGroupJump = false;

        if (slinkingBehaviour.StartCube != null)
        {
          if (GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube() != null && GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube().Group != null && slinkingBehaviour.StartCube.Group != null)
          {
            // The cross-group jump is skipped on never-ending levels, which take the path branch
            // instead.
            if (slinkingBehaviour.StartCube.Group.name != GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube().Group.name && GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType != LevelType.NeverEnding)
            {
              string groupOne = slinkingBehaviour.StartCube.Group.name;
              string groupTwo = GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube().Group.name;

              // Single throws unless exactly one connection links the two groups, so each pair of
              // groups needs one connection.
              var connection = groupConnections.Single((c) => (c.Connection[0].Group == groupOne || c.Connection[1].Group == groupOne) && (c.Connection[0].Group == groupTwo || c.Connection[1].Group == groupTwo));

              var groups = GameManagerController<CubeJumperGameManager>.Instance.GetCurrentCubeGroups();
              // The connection's other end gives the destination group and the index of the
              // landing cube in it.
              if (connection.Connection[0].Group == groupOne)
              {
                nextCube = groups.Single((g) => g.name == connection.Connection[1].Group)[connection.Connection[1].CubeIndex];
              }
              else
              {
                nextCube = groups.Single((g) => g.name == connection.Connection[0].Group)[connection.Connection[0].CubeIndex];
              }

              isGroupJump = true;
            }
            else
            {
              GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.Path(slinkingBehaviour.StartCube, GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube(), ref path);

              // The path may begin with the cube the body is on; it is dropped so path[0] is the
              // next step.
              if (path.Count > 0 && path[0].CubeIndex == slinkingBehaviour.StartCube.CubeIndex)
              {
                path.Remove(path[0]);
              }

              // Only the first step is taken, and the path is recomputed on the next idle frame,
              // so the body follows a jumper that keeps moving.
              if (path.Count >= 1)
              {
                if (this.slinkingBehaviour.CheckIfMoveCanBeMade(path[0]))
                {
                  nextCube = path[0];
                }
              }
            }
          }
        }

        if (nextCube != null)
        {
          StartSlinkProcess(nextCube);
        }
      }
    }

    /// <summary>
    /// Feet, spine, empty part and hands are separate scene objects, not children, so each is
    /// destroyed here.
    /// </summary>
    void OnDestroy()
    {
      Destroy(feet);

      for (int s = 0; s < spine.Length; s++)
      {
        Destroy(spine[s]);
      }

      Destroy(emptyAboveHead);

      Destroy(hands);
    }

    /// <summary>
    /// Every body part, including this head, is reparented one by one because the parts are
    /// separate objects; passing null moves them back to the scene root.
    /// </summary>
    public void SetParentTransform(Transform parent)
    {
      this.transform.parent = parent;

      for (int p = 0; p < parts.Length; p++)
      {
        parts[p].Transform.parent = parent;
      }

      hands.transform.parent = parent;
    }

    /// <summary>
    /// Goes straight to the move with isGroupJump set, skipping the facing check, rotate and hop.
    /// </summary>
    public void StartGroupJump(BaseCube target)
    {
      isGroupJump = true;
      isSlinking = true;

      slinkingBehaviour.StartMove(slinkingBehaviour.StartCube, target);
    }

    public void ClearParentTransform()
    {
      this.SetParentTransform(null);
    }
  }
}
