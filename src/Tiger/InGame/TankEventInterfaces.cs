/*
 * The small interfaces tank events work through. They run an event at an effect grade, resolve
 * argument indexes and stage or action categories, seek tank effect data for its sound and
 * particle uids, and set or read tank animator parameters.
 */
namespace Tiger.InGame
{
	public interface ITankEvent
	{
		void Execute(int id, int effectGrade);
	}

	public interface ITankEventArgList
	{
		int GetIndex(uint argTypeDef);
	}

	public interface ITankEventArgIndex
	{
		int Get();
	}

	public interface ITankEventStageCategory
	{
		uint GetCategoryUid(uint waveParamUid);
	}

	public interface ITankEventActionCategory
	{
		int GetCategoryIndex(uint actionParamUid);
	}

	public interface ITankEffectDataBaseAccessor
	{
		void Seek(uint tankInfoUid, int situationIndex, int gradeIndex);
		uint GetSoundUid();
		uint GetParticleUid();
	}

	public interface ITankAnimatorParameterAccessor
	{
		void Set(TankAnimationFloat target, float value);
		void Set(TankAnimationBool target, bool value);
		float GetLength(TankAnimationID id);
	}
}
