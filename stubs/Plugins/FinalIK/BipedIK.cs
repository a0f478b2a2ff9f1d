// Stand-in for RootMotion FinalIK's BipedIK with its solvers and bone references: holders that
// keep their weights, targets and bones; no bone is moved.
using UnityEngine;

namespace RootMotion.FinalIK
{
	public class BipedIK : MonoBehaviour
	{
		public BipedReferences references = new BipedReferences();
		public BipedIKSolvers solvers = new BipedIKSolvers();

		/// <summary>
		/// Empty in this stub; in FinalIK this call initiates the solvers with the bone references.
		/// </summary>
		public void InitiateBipedIK()
		{
		}
	}

	public class BipedReferences
	{
		public Transform root;
		public Transform pelvis;
		public Transform leftThigh, leftCalf, leftFoot;
		public Transform rightThigh, rightCalf, rightFoot;
		public Transform leftUpperArm, leftForearm, leftHand;
		public Transform rightUpperArm, rightForearm, rightHand;
		public Transform head;
		public Transform[] spine = new Transform[0];
	}

	public class BipedIKSolvers
	{
		public IKSolverLimb leftFoot = new IKSolverLimb();
		public IKSolverLimb rightFoot = new IKSolverLimb();
		public IKSolverLimb leftHand = new IKSolverLimb();
		public IKSolverLimb rightHand = new IKSolverLimb();
		public IKSolverFABRIK spine = new IKSolverFABRIK();
		public IKSolverLookAt lookAt = new IKSolverLookAt();
		public IKSolverAim aim = new IKSolverAim();
	}

	public class IKSolver
	{
		public float IKPositionWeight = 1f;

		public void SetIKPositionWeight(float weight)
		{
			IKPositionWeight = Mathf.Clamp01(weight);
		}
	}

	public class IKSolverLimb : IKSolver
	{
		public enum BendModifier
		{
			Animation
		}

		public Transform target;
		public float IKRotationWeight = 1f;
		public float maintainRotationWeight;
		public BendModifier bendModifier;

		public void SetIKRotationWeight(float weight)
		{
			IKRotationWeight = Mathf.Clamp01(weight);
		}
	}

	public class IKSolverFABRIK : IKSolver
	{
		public int maxIterations = 4;
		public bool useRotationLimits = true;
	}

	public class IKSolverLookAt : IKSolver
	{
		public Transform target;
		public float bodyWeight;
		public float headWeight = 1f;
		public float eyesWeight;
		public float clampWeight;
		public float clampWeightHead;
		public float clampWeightEyes;
	}

	public class IKSolverAim : IKSolver
	{
		public int maxIterations = 4;
	}
}
