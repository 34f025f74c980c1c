/*
 * Moves the slinky from StartCube to TargetCube as a move behaviour driven by its base class's
 * timing. On start it collects the parts and hands, sets TotalTime, records per-part start times
 * and offsets, and then builds a four-point Bezier curve for each part and for the hands. Each
 * TimedUpdate moves every part along its curve while flipping it 180 degrees about its own right
 * axis. The hands follow their own curve with a 90 or 270 degree turn. Curves are rebuilt each
 * frame while the target cube's group moves, and OnComplete hands control back to the controller.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using DormeNix.Common;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.Slinky
{
    class SlinkingBehaviour : BaseMoveBehavior<SlinkyMainController>
    {
        private SlinkyBodyPart[] parts;
        private GameObject hands;


        private float handsTime;
        private float handsStartTime;
        private float handsTotalTime;
        private bool isUpRight;
        private Vector3[] handsCurve;
        private Vector3 handsAxis;
        private Vector3 handsOffset;
        private Quaternion startingHandRotation;

        private int startingIndex;

        protected override CubeOccupantType OccupantType
        {
            get { return CubeOccupantType.Slinky; }
        }
        

        protected override void Awake()
        {
            base.Awake();
            handsCurve = new Vector3[4];
        }

        public override bool CheckIfMoveCanBeMade(BaseCube targetCube)
        {
            // A move is allowed only when the target cube's Occupant value is at most 1.
            return targetCube.Occupant <= 1;
        }

        protected override void OnStartBehaviour()
        {
            parts = mainController.GetBodyParts();
            hands = mainController.GetHands();
            isUpRight = mainController.IsUpRight;

            TotalTime = mainController.SlinkTime;
            if (mainController.IsGroupJump)
            {
                float distanceOfJump = GetDistanceOfJump();
                // A group jump scales the time by distance. Example: distance 4 and SlinkTime 1
                // give TotalTime 2.
                TotalTime = distanceOfJump * mainController.SlinkTime * .5f;
            }

            // This must run before CalculateTarget, because the curves use the SourceCubeOffset
            // and handsOffset values it captures.
            CalculateTimeAndStartingPositions();
            CalculateTarget();
            handsTime = 0;
            startingIndex = 0;

            mainController.PlaySlinkSoundEffect(TotalTime);
        }

        protected override void TimedUpdate(float pct)
        {
            // Rebuilding the curves every frame while the group moves keeps the end points on the
            // moving cube.
            if (TargetCube.Group.IsMoving)
            {
                CalculateTarget();
            }

            // Hands start at handsStartTime and run over handsTotalTime, using their own clock.
            // Upright they turn 90 degrees about their right axis; upside down they turn 270.
            if (totalDeltaTime > handsStartTime)
            {
                handsTime += Time.deltaTime;
                float p = Mathf.Clamp01(handsTime/handsTotalTime);
                hands.transform.position = Curve.Bezier(handsCurve, p);

                float a = 270f;
                if (isUpRight)
                {
                    a = 90f;
                }

                hands.transform.rotation = Quaternion.AngleAxis(p*a, handsAxis)*startingHandRotation;
            }

            for (int i = startingIndex; i < parts.Length; i++)
            {
                if(parts[i].StartingTimeOffset > totalDeltaTime)
                    continue;

                // Every part's progress runs from its own start offset up to TotalTime, so all
                // parts land together. Example: TotalTime 1, offset 0.14 and elapsed 0.57 give t =
                // 0.5.
                float t = Mathf.Clamp01((totalDeltaTime - parts[i].StartingTimeOffset)/(TotalTime-parts[i].StartingTimeOffset));
                parts[i].Transform.position = Curve.Bezier(parts[i].Curve, t);
                parts[i].Transform.rotation = Quaternion.AngleAxis(t*180, parts[i].RotationAxis)* parts[i].StartRotation;
            }
        }


        private void CalculateTarget()
        {

            // In a never-ending level, curves are not rebuilt once the event horizon should start,
            // so the parts keep their previous curves.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding && mainController.CheckIfEventHorizonShouldBeStarted())
            {
                return;
            }

            if (StartCube == null || TargetCube == null)
            {
                return;
            }

            // Hands curve: starts at the start cube plus the captured hands offset, and ends at
            // the target raised by UpRightHandsOffset.y when upright or lowered by it when upside
            // down. The first control point sits 68 percent of the way along, 0.5 higher, and the
            // second sits 1 above the end.
            handsCurve[0] = StartCube.ActiveTarget.transform.position + handsOffset;

            handsCurve[3] = TargetCube.ActiveTarget.transform.position;
            
            if (isUpRight)
            {

                var offset = new Vector3(0, mainController.UpRightHandsOffset.y, 0);

                handsCurve[3] += offset;
                handsCurve[1] = Vector3.Lerp(handsCurve[0], handsCurve[3], 0.68f);
                handsCurve[1].y += 0.5f;
                handsCurve[2] = handsCurve[3];
                handsCurve[2].y += 1f;

            }
            else
            {
                handsCurve[3].y += mainController.UpRightHandsOffset.y * -1;
                handsCurve[1] = Vector3.Lerp(handsCurve[0], handsCurve[3], 0.68f);
                handsCurve[1].y += 0.5f;
                handsCurve[2] = handsCurve[3];
                handsCurve[2].y += 1f;
            }

            Vector3 offsetY = Vector3.zero;
            Vector3 intermediatePos = Vector3.zero;

            // offsetY builds up down the parts array, so each part lands stacked above the parts
            // before it, and array order sets the landing heights. intermediatePos carries over
            // between parts, so every part after the one that sets it shares the same raised
            // control point.
            for (int i = 0; i < parts.Length; i++)
            {
                Vector3 sourcePosition = StartCube.ActiveTarget.transform.position + parts[i].SourceCubeOffset;

                switch (parts[i].Type)
                {
                    case SlinkyPartType.Head:
                      // The head adds the ground offset for its orientation, upright or upside
                      // down.
                      offsetY.y += isUpRight ? mainController.UpRightHeadToGroundOffset.y : mainController.UpsideDownHeadToGroundOffset.y;
                      break;
                    case SlinkyPartType.Empty:
                        if (isUpRight)
                        {
                            offsetY.y += mainController.UpRightHandToGroundOffset.y;
                        }

                        // Both ways up, the first part to leave sets the raised point the parts
                        // arc through.
                        {
                            // Raised point: 70 percent of the way from this part's source to the
                            // target, then 4.5 units up. A group jump multiplies that height by
                            // the distance, so a distance of 2 lifts it 9 units.
                            intermediatePos = Vector3.Lerp(sourcePosition, TargetCube.ActiveTarget.transform.position, 0.7f);
                            float intermediateDistance = 4.5f;
                            if (mainController.IsGroupJump)
                            {
                                float dist = GetDistanceOfJump();
                                intermediateDistance *= dist;
                            }
                            intermediatePos += Vector3.up*intermediateDistance;
                        }
                     
                        break;
                    case SlinkyPartType.Feet:
                        if (isUpRight)
                        {
                            offsetY.y += SlinkyToken.SpineSpacing;
                        }
                        else
                        {
                            offsetY.y += mainController.FeetToGroundOffset.y * -1;
                            // Upside down, the feet also set the raised point, using the same 70
                            // percent and 4.5-unit rule as the Empty part.
                            intermediatePos = Vector3.Lerp(sourcePosition, TargetCube.ActiveTarget.transform.position, 0.7f);
                            float intermediateDistance = 4.5f;
                            if (mainController.IsGroupJump)
                            {
                                float dist = GetDistanceOfJump();
                                intermediateDistance *= dist;
                            }
                            intermediatePos += Vector3.up*intermediateDistance;
                        }
                        break;
                    case SlinkyPartType.Spine:
                        offsetY.y += SlinkyToken.SpineSpacing;
                        // The upright head gap depends on a Spine never being the first entry in
                        // parts.
                        if (isUpRight && parts[i - 1].Type == SlinkyPartType.Head)
                        {
                            offsetY.y += SlinkyToken.ExtraHeadSpacing;
                        }
                        break;
                }

                // Each part's curve runs from its source point, through the shared raised point,
                // to its stacked landing point. The third control point sits 1 unit above the
                // landing so the part drops onto it.
                parts[i].Curve[0] = sourcePosition;
                parts[i].Curve[1] = intermediatePos;
                parts[i].Curve[3] = TargetCube.ActiveTarget.transform.position + offsetY;
                parts[i].Curve[2] = parts[i].Curve[3] + Vector3.up;
            }
        }

        private void CalculateTimeAndStartingPositions()
        {
            if (mainController.CheckIfEventHorizonShouldBeStarted())
            {
                return;
            }
            // Start offsets: part 0 starts at 0, part 1 at 0.05*TotalTime, and each later part
            // 0.09*TotalTime after the one before. With TotalTime 1 that gives 0, 0.05, 0.14, 0.23
            // and so on.
            float pct = 0.05f;
            float currTime = 0;


            for (int i = 0; i < parts.Length; i++)
            {
                parts[i].StartingTimeOffset = currTime;
                parts[i].SourceCubeOffset = StartCube.ActiveTarget.transform.position - parts[i].Transform.position;
                // With y negated, adding this offset back to the cube position in CalculateTarget
                // reproduces the part's current height.
                parts[i].SourceCubeOffset.y *= -1;
                parts[i].StartRotation = parts[i].Transform.rotation;
                parts[i].RotationAxis = parts[i].Transform.right;
                currTime = TotalTime*pct;
                pct += 0.09f;
            }

            // Upright, the hands leave at once and take 70 percent of TotalTime. Upside down, they
            // wait for the last part's start and finish exactly at TotalTime.
            handsStartTime = isUpRight ? 0 : parts[parts.Length - 1].StartingTimeOffset;
            handsTotalTime = isUpRight ? TotalTime * 0.7f : TotalTime - handsStartTime;

            startingHandRotation = hands.transform.rotation;
            handsAxis = hands.transform.right;
            handsOffset = StartCube.ActiveTarget.transform.position - hands.transform.position;
            handsOffset.y *= -1;
        }

        private float GetDistanceOfJump()
        {
            float distance = Vector3.Distance(StartCube.ActiveTarget.transform.position,
                TargetCube.ActiveTarget.transform.position);

            return distance;
        }

        protected override void OnComplete()
        {
            base.OnComplete();
            mainController.OnSlinkingComplete();
        }
    }
}
