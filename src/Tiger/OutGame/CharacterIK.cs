/*
 * Turns a character's gaze toward the lookAt transform, using Final IK's BipedIK for the head and
 * body and rotating the eye bones directly. Each Update calls CheckBody, which sets up a BipedIK
 * on the body object once the bones can be found. After that, Update moves a helper target object
 * and turns the eyes. FixedUpdate measures the direction to lookAt, eases separate eye and head
 * angles toward it, and turns them into the world points that Update reads. Two 0–1 ramps are
 * multiplied into one rate, which fades both the look-at solver and the eye rotation in and out.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using RootMotion.FinalIK;
using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// キャラクターの視線IK制御.
	/// </summary>
	public class CharacterIK : MonoBehaviour
	{
		/// <summary>
		/// Half-range in degrees on each axis, checked against the target's angle relative to this
		/// object's rotation. With the default y of 90, a target 120° to the side falls outside,
		/// and outsideRate ramps down.
		/// </summary>
		[SerializeField]
		private Vector3 FollowUpAngle = new Vector3(90, 90, 180);       //追従角度

		[Header("IK")]
		[SerializeField]
		private float eyeDelayRate = 0.2f;                              //目：遅延率
		[SerializeField]
		private Vector3 eyeAngleLimit = new Vector3(1.5f, 3, 0);        //目：移動制限角度

		[Space]
		[SerializeField]
		private float headDelayRate = 0.1f;                             //頭：遅延率

		[Space]
		[SerializeField]
		private float connectTime = 0.2f;                               //接続時間
		/// <summary>
		/// Seconds for outsideRate to ramp between 0 and 1 as the target enters or leaves the
		/// follow-up range.
		/// </summary>
		[SerializeField]
		private float outsideTime = 0.5f;                               //追従外時間
		public Transform lookAt;                                        //追従対象

		[Header("Bone Locator")]
		[SerializeField]
		private string lfLoc = "_Lf";                                   //Left参照名
		[SerializeField]
		private string rtLoc = "_Rt";                                   //Right参照名

		[Space]
		[SerializeField]
		private string eyeLoc = "eye";                                  //目参照名
		[SerializeField]
		private string pelvisLoc = "Root";                              //骨盤参照名
		[SerializeField]
		private string headLoc = "head";                                //頭参照名
		[SerializeField]
		private string hipsLoc = "hips";                                //腰参照名
		[SerializeField]
		private string[] spineLoc = new string[] { "spine_01", "spine_02", "spine_03", "neck" }; //背骨参照名

		[Space]
		[SerializeField]
		private string upLegLoc = "upLeg";                              //大腿骨参照名
		[SerializeField]
		private string legLoc = "Leg";                                  //脛骨参照名
		[SerializeField]
		private string footLoc = "foot";                                //足参照名

		[Space]
		[SerializeField]
		private string upArmLoc = "upArm";                              //上腕骨参照名
		[SerializeField]
		private string foreArmLoc = "foreArm";                          //前腕骨参照名
		[SerializeField]
		private string handLoc = "hand";                                //手参照名

		[Space]
		[SerializeField]
		private string foot_Lf_CTRL = "foot_Lf_CTRL";                   //左足IKコントローラー名
		[SerializeField]
		private string foot_Rt_CTRL = "foot_Rt_CTRL";                   //右足IKコントローラー名

		[Space]
		[SerializeField, Range(0, 1)]
		private float lookAtWeight = 1f;                                //追従ウェイト

		[SerializeField, Range(0, 1)]
		private float lookAtBodyWeight = 0.5f;                         //全体的なウェイト
		[SerializeField, Range(0, 1)]
		private float lookAtHeadWeight = 1f;                            //頭ウェイト
		[SerializeField, Range(0, 1)]
		private float lookAtEyesWeight = 1f;                            //目ウェイト
		[SerializeField, Range(0, 1)]
		private float lookAtClampWeight = 0.9f;                         //[一括指定]可動域オーバー時の逆転する限界値
		[SerializeField, Range(0, 1)]
		private float lookAtClampWeightHead = 0.9f;                     //[一括指定]可動域オーバー時の逆転する限界値:頭
		[SerializeField, Range(0, 1)]
		private float lookAtClampWeightEyes;                            //[一括指定]可動域オーバー時の逆転する限界値:目

		/// <summary>
		/// Added at runtime to characterControl.bodyObject, not to this object.
		/// </summary>
		private BipedIK bipedIK;
		/// <summary>
		/// Set only at the end of a setup pass that found every required bone.
		/// </summary>
		private bool bipedIKInitiated;

		private CharacterControl characterControl;

		private Transform eyeL;                                         //左目
		private Transform eyeR;                                         //右目
		private Vector3 eyeAngle;                                       //目の向き
		/// <summary>
		/// Half the vector from the right eye to the left eye. It is added for the left eye and
		/// subtracted for the right.
		/// </summary>
		private Vector3 eyeOffset;                                      //基準値から左右の目の間隔
		private Vector3 eyeCenterPos;                                   //基準値から目の中心座標
		private Vector3 eyeLookPos;                                     //目の向き計算後の座標

		private Transform head;                                         //頭
		private GameObject headLookTarget;                              //頭が向いているオブジェクト
		private Vector3 headLookAngle;                                  //頭の向き
		private Vector3 headTargetPos;                                  //頭の向き計算後の座標

		/// <summary>
		/// connectRate and outsideRate are count / time, so each stays between 0 and 1.
		/// </summary>
		private float connectRate;
		private float connectCount;
		private float outsideRate;
		private float outsideCount;

		// ======================================================================

		/// <summary>
		/// 初期化.
		/// </summary>
		private void Start()
		{
			// A missing CharacterControl makes CheckBody fail on every frame, so nothing is
			// driven.
			characterControl = transform.GetComponent<CharacterControl>();

			// The look-at solver aims at this object. Update moves it to headTargetPos.
			headLookTarget = new GameObject("Head Look Target");

			if(this.lookAt == null)
				return;

			headLookTarget.transform.position = lookAt.position;
		}

		/// <summary>
		/// フレーム毎の更新処理.
		/// </summary>
		private void Update()
		{
			if(!CheckBody())
				return;

			if(headLookTarget != null)
				headLookTarget.transform.position = headTargetPos;

			// Both eyes aim at one shared point shifted by the half-spacing, so their directions
			// stay parallel.
			UpdateEye(ref eyeL, eyeLookPos + eyeOffset);
			UpdateEye(ref eyeR, eyeLookPos - eyeOffset);

			if(bipedIK != null && bipedIK.solvers != null && bipedIK.solvers.lookAt != null)
			{
				// This overwrites the IKPositionWeight that ResetBipedIK set from lookAtWeight, so
				// the ramps decide the solver weight on every frame.
				bipedIK.solvers.lookAt.SetIKPositionWeight(GetReflectRate());
			}
		}

		/// <summary>
		/// 物理更新処理.
		/// </summary>
		private void FixedUpdate()
		{
			Vector3 targetAngle = this.GetLookAtAngle();

			// In FixedUpdate, Time.deltaTime returns the fixed step. With connectTime 0.2 and a
			// 0.02 step, full weight is reached after 10 steps.
			this.UpdateCountRate(ref connectCount, ref connectTime, ref connectRate, bipedIK != null && bipedIK.enabled);
			this.UpdateCountRate(ref outsideCount, ref outsideTime, ref outsideRate,  lookAt != null && IsFollowUpAngle(targetAngle, FollowUpAngle));

			// CheckGetTargetParts keeps transforms it has already found, so the search only
			// repeats until all three are found.
			if(!CheckGetTargetParts(headLoc, ref head) || !CheckGetTargetParts(eyeLoc + lfLoc, ref eyeL) || !CheckGetTargetParts(eyeLoc + rtLoc, ref eyeR))
				return;

			eyeOffset   = (eyeL.transform.position - eyeR.transform.position) * 0.5f;
			// Right eye plus half-spacing gives the midpoint between the eyes.
			eyeCenterPos= eyeL.position - eyeOffset;

			// Adding a fraction of the wrapped difference is an exponential approach. It does not
			// wrap the angle back into range, but DeltaAngle still takes the short way: from 350
			// toward 10 the step is +4, giving 354.
			eyeAngle    += AngularDiff(targetAngle, eyeAngle, eyeDelayRate);
			headLookAngle += AngularDiff(targetAngle, headLookAngle, headDelayRate);

			// GetPosByAngle returns a unit vector, so this point is one unit from the eye centre.
			eyeLookPos  = GetPosByAngle(eyeAngle) + eyeCenterPos;
			headTargetPos  = GetPosByAngle(headLookAngle) + eyeCenterPos;

			// Moves the point's origin from the eye centre to the head, giving head.position plus
			// the unit direction.
			headTargetPos += head.position - eyeCenterPos;
		}

		/// <summary>
		/// 反映率を取得します.
		/// </summary>
		private float GetReflectRate()
		{
			// Either ramp at 0 switches the effect off. For example, 0.5 × 1 gives half weight.
			return connectRate * outsideRate;
		}

		/// <summary>
		/// カウントと反映率を更新します.
		/// </summary>
		private void UpdateCountRate(ref float count, ref float maxRateTime, ref float rate, bool flag)
		{
			if(flag)
			{
				count += Time.deltaTime;
				// Count is clamped to [0, maxRateTime], so after a long stretch the ramp back
				// takes the full time again.
				count = count < maxRateTime ? count : maxRateTime;
			}
			else
			{
				count -= Time.deltaTime;
				count = count > 0 ? count : 0;
			}

			rate = count / maxRateTime;
		}

		#region angle

		/// <summary>
		/// 2つのベクトルの角度差を取得し、遅延率を掛けて返します.
		/// </summary>
		private Vector3 AngularDiff(Vector3 toVec, Vector3 baseVec, float delay = 1f)
		{
			// DeltaAngle gives the signed shortest difference in [-180, 180]. The method returns
			// that difference scaled by delay, not an updated angle.
			baseVec.x = Mathf.DeltaAngle(baseVec.x, toVec.x) * delay;
			baseVec.y = Mathf.DeltaAngle(baseVec.y, toVec.y) * delay;
			baseVec.z = Mathf.DeltaAngle(baseVec.z, toVec.z) * delay;

			return baseVec;
		}

		/// <summary>
		/// ターゲットの方向を取得します.
		/// </summary>
		private Vector3 GetLookAtAngle()
		{
			if(lookAt == null)
				return transform.eulerAngles;

			Vector3 pos = transform.position;
			// Uses the eye height but this object's x and z. Until the eyes are found this object's
			// own height is kept, so the first angles are measured from the feet.
			if(eyeR != null)
				pos.y = eyeCenterPos.y;
			pos = lookAt.position - pos;

			// Angles come back in 0–360 per axis. Callers compare them through DeltaAngle, so
			// wrap-around does not matter.
			return Quaternion.FromToRotation(Vector3.forward, pos).eulerAngles;
		}

		/// <summary>
		/// 角度が追従可能な座標かを確認します.
		/// </summary>
		private bool IsFollowUpAngle(Vector3 angle, Vector3 FollowUp)
		{
			// The default delay of 1 gives the plain wrapped difference in [-180, 180]. For that
			// reason the default z limit of 180 never rejects.
			Vector3 baseAngle = this.AngularDiff(angle, transform.rotation.eulerAngles);
			return
				-FollowUp.x <= baseAngle.x && baseAngle.x <= FollowUp.x &&
				-FollowUp.y <= baseAngle.y && baseAngle.y <= FollowUp.y &&
				-FollowUp.z <= baseAngle.z && baseAngle.z <= FollowUp.z;
		}

		/// <summary>
		/// 目の移動制限などの更新処理.
		/// </summary>
		private void UpdateEye(ref Transform target, Vector3 lookAtPos)
		{
			if(target == null)
				return;

			// LookAt sets the world rotation, and the local Euler angles read next are in 0–360.
			target.transform.LookAt(lookAtPos, Vector3.up);
			Vector3 eulerAngles = target.localRotation.eulerAngles;
			ClampAngle(ref eulerAngles, eyeAngleLimit);

			// Scaling the clamped angles by the rate blends the eye toward its identity local
			// rotation as the rate falls.
			target.localRotation = Quaternion.Euler(eulerAngles * GetReflectRate());
		}

		/// <summary>
		/// 角度の制限を行います.
		/// </summary>
		private void ClampAngle(ref Vector3 angle)
		{
			// Limits of 180 leave any normalized angle unchanged, so this overload only maps
			// angles into [-180, 180).
			ClampAngle(ref angle, new Vector3(180, 180, 180));
		}

		/// <summary>
		/// 角度の制限を行います.
		/// </summary>
		private void ClampAngle(ref Vector3 angle, Vector3 limit)
		{
			angle.x = ClampAngle(angle.x, limit.x);
			angle.y = ClampAngle(angle.y, limit.y);
			angle.z = ClampAngle(angle.z, limit.z);
		}

		/// <summary>
		/// 角度の制限を行います.
		/// </summary>
		private float ClampAngle(float angle, float limit = 180f)
		{
			// Example with a limit of 3: 350 becomes -10, which is clamped to -3.
			return Mathf.Clamp(AdjustAngle(angle), -limit, limit);
		}

		/// <summary>
		/// 角度の反映を行います.
		/// </summary>
		private void AdjustAngle(ref Vector3 angle)
		{
			angle.x = AdjustAngle(angle.x);
			angle.y = AdjustAngle(angle.y);
			angle.z = AdjustAngle(angle.z);
		}

		/// <summary>
		/// 角度の反映を行います.
		/// </summary>
		private float AdjustAngle(float angle)
		{
			// Expects input in [0, 360). For example, 270 gives -90 and 180 gives -180.
			return angle < 180 ? angle : angle - 360;
		}

		#endregion

		#region bipedIK

		/// <summary>
		/// 体の初期化・存在確認・反映しているかを確認します.
		/// </summary>
		private bool CheckBody()
		{
			if(characterControl == null)
			{
				return false;
			}

			// Once bipedIKInitiated is true, this block is skipped and only the enabled state
			// below is refreshed.
			if(bipedIK == null || !bipedIKInitiated)
			{
				if(characterControl.bodyObject == null)
				{
					return false;
				}

				// The component is added only once. If a bone lookup below fails, this block is
				// entered again on later checks and the remaining setup is retried.
				if(bipedIK == null)
				{
					bipedIK = characterControl.bodyObject.AddComponent<BipedIK>();
					bipedIK.enabled = false;
				}
				// Set again on each retry so the solver always aims at the helper object created
				// in Start.
				bipedIK.solvers.lookAt.target = headLookTarget.transform;

				//骨格設定(Missing)ならfalse
				if(bipedIK.references == null)
				{
					return false;
				}

				bipedIK.references.root = characterControl.bodyObject.transform;

				// Bones are searched from this component's transform, while spine entries below
				// are searched from bodyObject.
				if(!CheckGetTargetParts(pelvisLoc, ref bipedIK.references.pelvis))
				{
					return false;
				}

				if(!CheckGetTargetParts(upLegLoc + lfLoc, ref bipedIK.references.leftThigh) ||
				   !CheckGetTargetParts(legLoc + lfLoc, ref bipedIK.references.leftCalf) ||
				   !CheckGetTargetParts(footLoc + lfLoc, ref bipedIK.references.leftFoot))
				{
					return false;
				}

				if(!CheckGetTargetParts(upLegLoc + rtLoc, ref bipedIK.references.rightThigh) ||
				   !CheckGetTargetParts(legLoc + rtLoc, ref bipedIK.references.rightCalf) ||
				   !CheckGetTargetParts(footLoc + rtLoc, ref bipedIK.references.rightFoot))
				{
					return false;
				}

				if(!CheckGetTargetParts(upArmLoc + lfLoc, ref bipedIK.references.leftUpperArm) ||
				   !CheckGetTargetParts(foreArmLoc + lfLoc, ref bipedIK.references.leftForearm) ||
				   !CheckGetTargetParts(handLoc + lfLoc, ref bipedIK.references.leftHand))
				{
					return false;
				}

				if(!CheckGetTargetParts(upArmLoc + rtLoc, ref bipedIK.references.rightUpperArm) ||
				   !CheckGetTargetParts(foreArmLoc + rtLoc, ref bipedIK.references.rightForearm) ||
				   !CheckGetTargetParts(handLoc + rtLoc, ref bipedIK.references.rightHand))
				{
					return false;
				}

				if(!CheckGetTargetParts(headLoc, ref bipedIK.references.head))
				{
					return false;
				}

				if(spineLoc != null && spineLoc.Length > 0)
				{
					List<Transform> spineList = new List<Transform>();

					for(int i = 0; i < spineLoc.Length; ++i)
					{
						// Empty names are skipped. Names that match nothing are left out, so the
						// spine array may be shorter than spineLoc.
						if(0 == spineLoc[i].Length)
							continue;

						Transform t = characterControl.bodyObject.transform.FindFirst(spineLoc[i]);

						if(t != null)
							spineList.Add(t);
					}

					if(!spineList.IsNullOrEmpty())
					{
						bipedIK.references.spine = spineList.ToArray();
					}
				}

				// Runs only after every limb and the head have been found.
				bipedIK.InitiateBipedIK();

				// When a foot controller exists, the foot follows it with its rotation kept and
				// the knee bending from the animation. Without one, the foot IK is switched off.
				if(!CheckGetTargetParts(foot_Lf_CTRL, ref bipedIK.solvers.leftFoot.target))
				{
					bipedIK.solvers.leftFoot.SetIKPositionWeight(0);
					bipedIK.solvers.leftFoot.SetIKRotationWeight(0);
				}
				else
				{
					bipedIK.solvers.leftFoot.maintainRotationWeight = 1;
					bipedIK.solvers.leftFoot.bendModifier = IKSolverLimb.BendModifier.Animation;
				}

				if(!CheckGetTargetParts(foot_Rt_CTRL, ref bipedIK.solvers.rightFoot.target))
				{
					bipedIK.solvers.rightFoot.SetIKPositionWeight(0);
					bipedIK.solvers.rightFoot.SetIKRotationWeight(0);
				}
				else
				{
					bipedIK.solvers.rightFoot.maintainRotationWeight = 1;
					bipedIK.solvers.rightFoot.bendModifier = IKSolverLimb.BendModifier.Animation;
				}

				// Only the feet and the look-at solver can act. The hands, spine and aim stay at
				// zero weight.
				bipedIK.solvers.leftHand.SetIKPositionWeight(0);
				bipedIK.solvers.leftHand.SetIKRotationWeight(0);
				bipedIK.solvers.rightHand.SetIKPositionWeight(0);
				bipedIK.solvers.rightHand.SetIKRotationWeight(0);
				bipedIK.solvers.spine.SetIKPositionWeight(0);

				bipedIK.solvers.spine.maxIterations = 2;
				bipedIK.solvers.spine.useRotationLimits = false;

				bipedIK.solvers.aim.IKPositionWeight = 0;
				bipedIK.solvers.aim.IKPositionWeight = 0;

				bipedIK.solvers.aim.maxIterations = 2;

				// Starts the eased angles at the current facing so the first steps do not swing
				// from zero.
				eyeAngle = headLookAngle = transform.rotation.eulerAngles;
				// The rates are rebuilt from the counts on the next FixedUpdate, so this only
				// zeroes them until that step.
				connectRate = outsideRate = 0;

				ResetBipedIK();
				bipedIKInitiated = true;
			}

			if(bipedIK != null && characterControl != null)
			{
				// Recomputed on every call: IK runs only while loading has ended and the motion is
				// looping. When it returns false, Update skips the eye and target work.
				bipedIK.enabled = characterControl.IsLoadEnd() && characterControl.IsMotionLoop();
				return bipedIK.enabled;
			}

			return true;
		}

		/// <summary>
		/// 数値の初期化
		/// </summary>
		private void ResetBipedIK()
		{
			if(bipedIK == null)
				return;

			// Copies the inspector weights into the look-at solver once, at the end of setup.
			bipedIK.solvers.lookAt.IKPositionWeight = lookAtWeight;
			bipedIK.solvers.lookAt.bodyWeight       = lookAtBodyWeight;
			bipedIK.solvers.lookAt.headWeight       = lookAtHeadWeight;
			bipedIK.solvers.lookAt.eyesWeight       = lookAtEyesWeight;
			bipedIK.solvers.lookAt.clampWeight      = lookAtClampWeight;
			bipedIK.solvers.lookAt.clampWeightHead  = lookAtClampWeightHead;
			bipedIK.solvers.lookAt.clampWeightEyes  = lookAtClampWeightEyes;
		}

		/// <summary>
		/// 対象を特定出来るか確認後に対象を取得します.
		/// </summary>
		private bool CheckGetTargetParts(string targetName, ref Transform out_Transform)
		{
			// A transform that is already set is kept, so repeated calls do not search again once
			// a bone is found.
			if(out_Transform != null)
				return true;

			out_Transform = transform.FindFirst(targetName);

			return out_Transform != null;
		}

		/// <summary>
		/// 指定方向の座標を取得します.
		/// </summary>
		private Vector3 GetPosByAngle(Vector3 rot)
		{
			Vector3 pos = Vector3.forward;
			// Rolling the forward vector about its own axis leaves it unchanged, so only x and y
			// shape the result.
			pos = Quaternion.AngleAxis(rot.z, Vector3.forward) * pos;
			pos = Quaternion.AngleAxis(rot.x, Vector3.right)   * pos;
			// Pitch about world right, then yaw about world up. For example, (0, 90, 0) gives (1,
			// 0, 0) and (90, 0, 0) gives (0, -1, 0).
			pos = Quaternion.AngleAxis(rot.y, Vector3.up)      * pos;

			return pos;
		}

		#endregion
	}
}
