/*
 * Wraps a tank's Unity Animator so callers play states by TankAnimationID and set parameters by
 * enum, with the parameter object supplying hashes and the info object supplying clip lengths.
 * Play records the playing ID and arms a one-frame delay that IsPlayFinished consumes before
 * comparing elapsed time with the clip length. Pause, Resume and Play share resumeAnimationSpeed,
 * which only the Speed setter changes. The nested AnimatorParameters snapshots parameter values,
 * resets them to defaults, and later restores them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Tiger.InGame.TankAnimation;

namespace Tiger.InGame
{
	public class TankAnimator : IDisposable, ITankAnimatorParameterAccessor
	{
		Animator controller;
		TankAnimatorInfo info;
		bool playEnabled = false;
		float resumeAnimationSpeed = 1.0f;

		ITankAnimatorParameter parameter;

		TankAnimationID playingAnimationID = TankAnimationID.Nil;

		/// <summary>
		/// The clip info is built only when a parameter is given, so with null, SetParameter must
		/// run before IsPlayFinished or GetLength. Assigning Speed from the current speed seeds
		/// resumeAnimationSpeed.
		/// </summary>
		public TankAnimator(GameObject tank, ITankAnimatorParameter optParameter)
		{
			this.controller = tank.GetComponent<Animator>();
			this.parameter = optParameter;
			if( this.parameter != null)
			{
				this.info = GetInfo(this.parameter);
			}

			var receiver = tank.GetComponent<TankAnimationEventReceiver>();
			if(null != receiver)
			{
				receiver.AddOnAnimationEvent(new TankAnimationEvent(MightResetPlayAnimationID));
			}

			this.Speed = controller.speed;
		}

		public TankAnimationID PlayingID
		{
			get{ return playingAnimationID; }
		}

		/// <summary>
		/// The setter also stores the resume speed; for example Speed = 1.5, then Pause sets 0,
		/// then Resume restores 1.5. The getter reads the live value, so it returns 0 while paused.
		/// </summary>
		public float Speed
		{
			get{ return controller.speed; }
			set
			{
				controller.speed = value;
				resumeAnimationSpeed = value;
			}
		}

		~TankAnimator()
		{
			Dispose();
		}

		public void Dispose()
		{
			if( null != controller)
			{
				controller = null;
			}
			parameter = null;
		}

		public void SetParameter(ITankAnimatorParameter parameter)
		{
			this.parameter = parameter;
			this.info = GetInfo(parameter);
		}

		/// <summary>
		/// The first call after Play only flips playEnabled and returns false, giving the Animator
		/// a frame to enter the state. After that, a Nil ID counts as finished; otherwise the time
		/// from controller.GetTime() is compared with the clip length.
		/// </summary>
		public bool IsPlayFinished()
		{
			// 일단 play 호출 후 한프레임 지났는지부터 체크
			if( false == playEnabled)
			{
				playEnabled = true;
				return false;
			}

			if( TankAnimationID.Nil == playingAnimationID)
			{
				return true;
			}

			var time = controller.GetTime();
			return time >= info[playingAnimationID].clipLength;
		}

		public void Trigger(TankAnimationTrigger trigger)
		{
			controller.SetTrigger(parameter.GetTriggerHash(trigger));
		}

		public void Set(TankAnimationFloat target, float value)
		{
			controller.SetFloat(parameter.GetFloatHash(target), value);
		}

		public void Set(TankAnimationBool target, bool value)
		{
			controller.SetBool(parameter.GetBoolHash(target), value);
		}

		public float Get(TankAnimationFloat target)
		{
			return controller.GetFloat(parameter.GetFloatHash(target));
		}

		public bool Get(TankAnimationBool target)
		{
			return controller.GetBool(parameter.GetBoolHash(target));
		}

		public float GetLength(TankAnimationID id)
		{
			if(TankAnimationID.Nil == id){ return 0.0f; }

			return info[id].clipLength;
		}

		/// <summary>
		/// Every layer that has the state plays it, so a state found in layers 0 and 2 of three
		/// starts in both. If no layer has it, speed, playing ID and the finish delay stay
		/// unchanged.
		/// </summary>
		public void Play(TankAnimationID id, float normalizedTime = 0.0f)
		{
			var playable = false;
			var hash = parameter.GetHash(id);

			var layerCount = controller.layerCount;
			for(int layer = 0; layer < layerCount; ++layer)
			{
				if( controller.HasState(layer, hash) == false){ continue; }

				Resume();
				controller.Play(hash, layer, normalizedTime);
				playable = true;
			}

			if( playable)
			{
				controller.speed = resumeAnimationSpeed;
				playingAnimationID = id;

				playEnabled = false;
			}
		}

		public void Pause()
		{
			controller.speed = 0.0f;
		}

		public void Resume()
		{
			controller.speed = resumeAnimationSpeed;
		}

		public void Stop()
		{
			Pause();
		}

		TankAnimatorInfo GetInfo(ITankAnimatorParameter parameter)
		{
			var info = new TankAnimatorInfo();
			info.Initialize(controller, parameter);
			return info;
		}

		public class AnimatorParameters
		{
			private Dictionary<int, int> _paramIntDic = new Dictionary<int, int>();
			private Dictionary<int, float> _paramFloatDic = new Dictionary<int, float>();
			private Dictionary<int, bool> _paramBoolDic = new Dictionary<int, bool>();

		    public AnimatorParameters()
		    {
		    }

            /// <summary>
            /// Clearing first makes each Save replace the previous snapshot. Each bool, float and
            /// int parameter is recorded and then reset to its default; trigger parameters have no
            /// case and are left untouched.
            /// </summary>
            public void Save(Animator anim)
			{
				AnimatorControllerParameter param = null;
				int hashParam = 0;
		        int paramCount = anim.parameterCount;
				_paramBoolDic.Clear();
				_paramFloatDic.Clear();
				_paramIntDic.Clear();

				for (int i = 0; i < paramCount; i++)
				{
					param = anim.GetParameter(i);
					if (null == param)
						continue;

					hashParam = param.nameHash;

					switch (param.type)
					{
						case AnimatorControllerParameterType.Bool:
						_paramBoolDic.Add(hashParam, anim.GetBool(hashParam));
						anim.SetBool(hashParam, param.defaultBool);
						break;
						case AnimatorControllerParameterType.Float:
						_paramFloatDic.Add(hashParam, anim.GetFloat(hashParam));
						anim.SetFloat(hashParam, param.defaultFloat);
						break;
						case AnimatorControllerParameterType.Int:
						_paramIntDic.Add(hashParam, anim.GetInteger(hashParam));
						anim.SetInteger(hashParam, param.defaultInt);
						break;
					}
				}
			}

			/// <summary>
			/// Restores every saved value and empties the snapshot, so a second Load without a Save
			/// sets nothing.
			/// </summary>
			public void Load(Animator anim)
			{
				if (null != _paramIntDic)
				{
					foreach (KeyValuePair<int, int> param in _paramIntDic)
					{
						anim.SetInteger(param.Key, param.Value);
					}

					_paramIntDic.Clear();
				}

				if (null != _paramFloatDic)
				{
					foreach (KeyValuePair<int, float> param in _paramFloatDic)
					{
						anim.SetFloat(param.Key, param.Value);
					}

					_paramFloatDic.Clear();
				}

				if (null != _paramBoolDic)
				{
					foreach (KeyValuePair<int, bool> param in _paramBoolDic)
					{
						anim.SetBool(param.Key, param.Value);
					}

					_paramBoolDic.Clear();
				}
			}
		}
		public void SaveAnimatorParam()
		{
			animParams.Save(controller);
		}

		public void LoadAnimatorParam()
		{
			animParams.Load(controller);
		}

		/// <summary>
		/// Receives ids from the tank's event receiver; only id 17 clears the playing ID, which
		/// makes IsPlayFinished return true once its one-frame delay has passed.
		/// </summary>
		private void MightResetPlayAnimationID(int id)
		{
			if(id == 17)
			{
				playingAnimationID = TankAnimationID.Nil;
			}
		}

		AnimatorParameters animParams = new AnimatorParameters();
	}
}
