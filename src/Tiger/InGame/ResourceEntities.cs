/*
 * The resource structs that the loaders build and hand to the battle, one per kind of resource.
 * Each holds the loaded prefabs, sprites or controllers for one use, such as a tank body, a team
 * slot's UI pictures or the field. A field may be null when its asset was not requested or not
 * found.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tiger.InGame
{
	public struct TankResourceEntity
	{
		public GameObject prefabTankBody;
		public uint referenceSeUID;     // tank info uid whose sounds the tank plays
	}

	public struct UIResourceEntity
	{
		public Sprite faceIcon;
		public Sprite cutinSprite;
		public Sprite attributeIcon;
	}

	public struct CrewResourceEntity
	{
		/// <summary>
		/// Holds any IMountableCharacter, such as a MountCharacter crew member or a MountBoco.
		/// </summary>
		public IMountableCharacter mountCharacter;
	}

	public struct FieldResourceEntity
	{
		public GameObject[] scrollMapPrefabs;
		public GameObject cameraLocatorPrefab;
		public RuntimeAnimatorController cameraAnimatorController;
		public GameObject tankLocatorPrefab;
		public GameObject skyDomeLocatorPrefab;
		public GameObject skyDomePrefab;
	}

	public struct FixUIResourceEntity
	{
		public Sprite[] sprite;
	}

	public struct ExtraAttackResourceEntity
	{
		public GameObject prefabExtraAttack;
		public GameObject prefabFielde;
	}

	public struct ExtraCutinResourceEntity
	{
		public GameObject prefabExtraAttack;
		public Sprite card;
		public Sprite cardFront;
		public Sprite cardFrame;
	}

	public struct TutorialResourceEntity
	{
		public GameObject servicePrefab;
		public GameObject cursorPrefab;
	}

	public struct ReactionUIResourceEntity
	{
		public Dictionary<uint, UI.ReactionResources.Caption> captions;
		public Sprite[][] numbers;      // by reaction colour, then digit
	}
}
