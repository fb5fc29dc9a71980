/*
 * Keeps an in-memory table pairing asset path strings with identifier strings and answers lookups
 * on it. Init fills the table by calling AddTextures, which feeds a fixed, ordered list through
 * AddTexture, and AddTexture uses IsTextureInList to skip paths already present. GetGUID scans the
 * same list in insertion order and returns the identifier of the first entry whose path contains
 * the query, so a partial name such as a bare file name can be used. The list is the only shared
 * state, and a lookup made before it is filled logs an error and returns null.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Init is the only caller of AddTextures in this class; the base UtilsMonoSingleton decides when
/// Init runs.
/// </summary>
public class TFTextureManager : UtilsMonoSingleton<TFTextureManager>
{
	/// <summary>
	/// Value type, so each list entry is its own copy; changing an entry means replacing it in the
	/// list, not editing the copy handed out by foreach.
	/// </summary>
	struct TextureGUID
	{
		/// <summary>
		/// Full path as registered; GetGUID and IsTextureInList match against it by case-sensitive
		/// substring.
		/// </summary>
		public string texture;
		/// <summary>
		/// Returned by GetGUID for this path; stored as given, never checked.
		/// </summary>
		public string GUID;
	}

	/// <summary>
	/// Insertion order decides the answer when a partial query matches several paths, and every
	/// lookup is a linear scan over it.
	/// </summary>
	List<TextureGUID> textures = new List<TextureGUID>();
	
	/// <summary>
	/// Fills the table; because AddTexture skips paths already present, a second call adds no
	/// duplicates.
	/// </summary>
	public override void Init()
	{
		AddTextures();
	}

	/// <summary>
	/// Empty; the table is built in Init, not here.
	/// </summary>
	void Start() {
		
	}
	
	/// <summary>
	/// Registers every path in a fixed order: base Steve heads and parts, crowd heads, bike wheels
	/// and bodies, then the Premium, Secondary and Skeleton variants, then the Santa set. Moving a
	/// line changes which entry a partial query hits first.
	/// </summary>
	public void AddTextures() {
		// The base profile heads come before the Premium, Secondary and Skeleton heads with the
		// same file name, so GetGUID("Head_Profile_Happy.tga") returns this entry's identifier.
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Happy.tga","b4a082eba5265f34b95e42c83289e684");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Worried.tga","1d83d72c6296fe14ea598200ae1f2deb");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Angry.tga","4bba2f03337727e4094913b7120ff812");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Panicked.tga","e030a1a9f02936545a6f028211560426");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Normal.tga","c6bdc9b747c4517428f98c18c4ed91fc");
		// This name has no digit, so a query for "Head_Profile_Injured" matches it first, ahead of
		// every numbered variant registered later.
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Injured.tga","6feb45bb1f3b8304693c55c091ac4ea1");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Tongue1.tga","35d97e64954fa314aa9a4021d0568b13");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Tongue2.tga","18e5787121210bd4c85d7a46d33faac9");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Tongue3.tga","42577b722b4573244b1f1eb06e10967b");
		AddTexture("Assets/Bike/Crowd/Crowd_Head01.png","5ba7f732107a1a84cacde7cd605bcab1");
		AddTexture("Assets/Bike/Crowd/Crowd_head02.png","cc682b6a458cadf488eaaac8216bf53e");
		AddTexture("Assets/Bike/Crowd/Crowd_Head03.png","a96b348344c48004c9576ae1db6d28d9");
		AddTexture("Assets/Bike/Crowd/Crowd_Head04.png","6d983a4b0b8fdc34d9e4b03e43557978");
		AddTexture("Assets/Bike/Crowd/Crowd_Head05.png","7711c23b2b14d03429e7a85d4cc1f256");
		AddTexture("Assets/Bike/Steve/arm_hand_grip.png","cae2337b4832ff44c8db4e6a890bd680");
		AddTexture("Assets/Bike/Steve/arm_hand_thumbup.png","463044d10661d4243a0f04c030f22692");
		// These three are .png files, so a query with the extension, such as
		// "Head_Profile_Injured1.tga", skips them and lands on the Premium entry instead.
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Injured1.png","ea4c0694003dbb843af47f00322e70c7");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Injured2.png","5460e97cb17928140a16bd7cde6521d4");
		AddTexture("Assets/Bike/Steve/Heads/Profile/Head_Profile_Injured3.png","7bfc4eff2b6f23f408f8af6b82bc9e2f");
		// A query of "Bike_Moped_Wheel" does not match the Moped2 entry, since the "2" sits before
		// "_Wheel"; a shorter "Bike_Moped" would match this entry first.
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Moped_Wheel.tga","3d415bc9e490f7349a36ed5a9ba95cfd");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Dirt_Wheel.tga","ac54bbf68c1020b4da92315970054f14");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Classic_Wheel.tga","68824fab8767ac14186decd07eab9d50");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Pit_Wheel.tga","c1a3a3cb158f1e04f9319acee8ab1a78");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Moped_Body.tga","9ad15a876da851c448833e2f98c7c86c");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Dirt_Body.tga","a6279997ffe820745954f8ba849abf67");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Classic_Body.tga","c00c0ae6f9c88da4dbce4e979954100c");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Pit_Body.tga","c352e4564d71e5647828d6e44290a43a");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Moped2_Wheel.tga","b726381a4387bd8459cba24131d8f3f0");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Moped2_Body.tga","ee110fbbe7c7ed34ba0fe1deef7753db");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Pit2_Body.tga","cf4f9918a0b99974090e357396705bd8");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Pit2_Wheel.tga","1e8672f933f071046b577b522ae6e545");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Dirt2_Body.tga","24c5f5e6e08237d48aaa6b899afe99d3");
		AddTexture("Assets/Bike/Steve/Bikes/Bike_Dirt2_Wheel.tga","ffd922e20d6807d498065885df2cb336");
		AddTexture("Assets/Bike/Steve/leg_upper.tga","84172b60eebcb67459c61e1d25aa8bbf");
		AddTexture("Assets/Bike/Steve/shoulder.tga","71fea2f24012f304d87ec40a41e997af");
		AddTexture("Assets/Bike/Steve/body.tga","d1d4e6a8caa905f469054612ca2f3383");
		// A bare "arm.tga" query resolves here, as the first registered path containing it, not to
		// the Premium, Secondary or Skeleton arm.tga.
		AddTexture("Assets/Bike/Steve/arm.tga","841d31c4ccf04474da4878354c229e09");
		AddTexture("Assets/Bike/Steve/leg_lower.tga","969269b698e8a954fb77e214587f55c3");
		AddTexture("Assets/Bike/Steve/body_horizontal.tga","e13a099461e7be4469d74cc492a13d68");
		AddTexture("Assets/Bike/Steve/leg_upper_2.tga","9abbc690e4f9dc140860d24f3155f9dc");
		AddTexture("Assets/Bike/Steve/leg_upper_3.tga","332395952c6ae1f4ab88879fcbb3bb8e");
		AddTexture("Assets/Bike/Steve/arm_hand_loose.tga","6f991d08ce293524a87797feb16a0c1c");
		AddTexture("Assets/Bike/Steve/arm_2.tga","55fa5c3c2d7478b459971d8df3329714");
		// The Premium, Secondary and Skeleton sets repeat the base part names in their own
		// folders; reach them by including the folder, for example "Premium/arm.tga".
		AddTexture("Assets/Bike/Steve/Premium/arm.tga","23d0e6604dc947c488e0a3dfa7f1874d");
		AddTexture("Assets/Bike/Steve/Premium/body.tga","caeeaabb33a5f0e4596c1b3845cb8a58");
		AddTexture("Assets/Bike/Steve/Premium/arm_2.tga","0400f8f8a52392b4880ed7830129eaf3");
		AddTexture("Assets/Bike/Steve/Premium/body_horizontal.tga","0bec15100be2a444d96fa42b55e7994b");
		AddTexture("Assets/Bike/Steve/Premium/body_facing.tga","2f34f2870d64ad34ca1d2d855d1294c8");
		AddTexture("Assets/Bike/Steve/Premium/arm_3.tga","750c13248439f274d887fee00dd772e3");
		AddTexture("Assets/Bike/Steve/Premium/leg_upper.tga","2c81d644be43817439a57ab33d078ce9");
		AddTexture("Assets/Bike/Steve/Premium/shoulder.tga","460e52a7da5748c4b9a266af127a72d0");
		AddTexture("Assets/Bike/Steve/Premium/leg_upper_2.tga","fef0136d84445e54f97a2958aff4ead9");
		AddTexture("Assets/Bike/Steve/Premium/leg_lower.tga","a2af035ef161431459e4b4dad4acb997");
		AddTexture("Assets/Bike/Steve/Premium/leg_upper_3.tga","adde36b1b1cde0446b87b07f3fa201ca");
		AddTexture("Assets/Bike/Steve/Premium/shoulder_2.tga","f6f281f512ee433438eb1d66d6e08988");
		AddTexture("Assets/Bike/Steve/Secondary/shoulder.tga","0f6f474b877b4a84eb1b59e7669d9d0b");
		AddTexture("Assets/Bike/Steve/Secondary/leg_upper_2.tga","13ec1dc386ed0b04680ff77bf7fe342a");
		AddTexture("Assets/Bike/Steve/Secondary/leg_lower.tga","1ef2432730315d6449ca4d506d0797e5");
		AddTexture("Assets/Bike/Steve/Secondary/body_facing.tga","74140638f1144824eb161fcf486a3cf1");
		AddTexture("Assets/Bike/Steve/Secondary/body_horizontal.tga","8a6d802258d9bfd41b836280233aa860");
		AddTexture("Assets/Bike/Steve/Secondary/leg_upper.tga","a77b2f0429f3236479a28bd86748405e");
		AddTexture("Assets/Bike/Steve/Secondary/body.tga","ac28f8984282fa14fb2405debbbe4483");
		AddTexture("Assets/Bike/Steve/Secondary/arm.tga","bcd1c9b5c94f4cb4798592855fe1a726");
		AddTexture("Assets/Bike/Steve/Secondary/arm_2.tga","c0ba23183d9d29646847a3fd2d107f61");
		AddTexture("Assets/Bike/Steve/Secondary/shoulder_2.tga","caaa8d66472470d4dbb14df26892f0d1");
		AddTexture("Assets/Bike/Steve/Secondary/arm_3.tga","e554237f74d5ad54196bf77d651b45a4");
		AddTexture("Assets/Bike/Steve/Secondary/leg_upper_3.tga","fb4498b46729fbd4f87985bebaae548d");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Happy.tga","010d67e263eb0f04cb932513cc7da654");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Worried.tga","bc9273d43af6947409366666c4bd9c27");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Angry.tga","428bebb70e384864b9caf36c021a9e83");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Panicked.tga","1c81626e0bdf82144bb235eab06a574f");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Normal.tga","1fc35aaa024e80243b660b908a8d6688");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Injured1.tga","4cd28ef8969607a4ca03b1a70a181148");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Injured2.tga","014319bae4e8fb149aaf0f227956281b");
		AddTexture("Assets/Bike/Steve/Premium/Heads/Profile/Head_Profile_Injured3.tga","2bf5e641660b34a4ab9b65f08bbe8303");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Happy.tga","b8dedb2e52d7edc4fa7d488e716db36e");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Worried.tga","662854165dc332f408fa62e388adb4c0");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Angry.tga","b6dee3863416686428fd6bae39904ac2");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Panicked.tga","c29e38cbc1ad0b14d824aa934fae9bb5");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Normal.tga","e69f4bd5bcb21ba4e9593032cd1e1f50");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Injured1.tga","17af218448d2b0047b055a4436109a42");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Injured2.tga","c7f8298f787bba744b6a51ce31b11399");
		AddTexture("Assets/Bike/Steve/Secondary/Heads/Profile/Head_Profile_Injured3.tga","fd862cce51b3d4444b39a853acb17af4");
		AddTexture("Assets/Bike/Steve/Skeleton/arm.tga","8b048bd8ebd61034db85550ef6318ec0");
		AddTexture("Assets/Bike/Steve/Skeleton/body.tga","e35ecd947251d3e41b47a0798bf42656");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_2.tga","7ec95cf19c37e0c4d8b6bbb60796d508");
		AddTexture("Assets/Bike/Steve/Skeleton/body_horizontal.tga","9570320fd12b9734ca7033e7f4ac7ea5");
		AddTexture("Assets/Bike/Steve/Skeleton/body_facing.tga","4d65fdda365a26f4496464728f82f779");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_3.tga","6cabed2536f7d084f9f15f2fa718ae9f");
		AddTexture("Assets/Bike/Steve/Skeleton/leg_upper.tga","a05e21794cb9cfd4fab8eede5cfc77ae");
		AddTexture("Assets/Bike/Steve/Skeleton/shoulder.tga","eb9c1aaba1b3a594ca5904865f2ea285");
		AddTexture("Assets/Bike/Steve/Skeleton/leg_upper_2.tga","aa39e33f26eb74e45bccbceaecbc7b21");
		AddTexture("Assets/Bike/Steve/Skeleton/leg_lower.tga","c821b2b6306ac0f40ac6c23f5b0b907e");
		AddTexture("Assets/Bike/Steve/Skeleton/leg_upper_3.tga","ab217c22c8fe82047a71a1f9ead717a6");
		AddTexture("Assets/Bike/Steve/Skeleton/shoulder_2.tga","561af568ab6d25e45befff1d4aa7dbc9");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_thumbup.tga","53a6d9d17eee7124f8c841b31bd3fbab");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_fist3.tga","e34fa82e74111e643976b7aa2614d9a1");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_fist2.tga","7d73453d05bd45b4db33367100b8c5aa");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_loose.tga","15d51ab283b329949bfabe07a4e814b0");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_fist.tga","336d79b7405b1d449bcb8e1bbb840427");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_grip.tga","0b92494e833e79441a6ae7d307d13500");
		AddTexture("Assets/Bike/Steve/Skeleton/arm_hand_panicked.tga","1706de0a534275f44be9a7b6c4151649");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Happy.tga","2a16d4f0c279c8a4d8cb394e44f77488");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Worried.tga","cbcafcf2f3e427c4bbdc1b2a411452f5");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Angry.tga","4d13d5f14a7e0c74b943d653e1dc08ed");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Panicked.tga","d24e1928d458ee64e94ee53456e56f9d");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Normal.tga","d093b281e1468f149aa2533fc4501d9b");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Injured3.tga","237f273116b049146ac59be4cef43eee");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Injured1.tga","b1d6da5c682dd8b428c1030120999d26");
		AddTexture("Assets/Bike/Steve/Skeleton/Heads/Profile/Head_Profile_Injured2.tga","8372aa21629330c4480a417015c45271");
		// A query for a shared part name such as "arm" hits earlier Steve entries (first
		// arm_hand_grip.png), so Santa parts need "Santa/" or ".psd" in the query, or a distinct
		// name such as "Sled3".
		AddTexture("Assets/Santa/Bike/Santa/arm_hand_grip.psd","afba759b27843f145a455e162653f1ac");
		AddTexture("Assets/Santa/Bike/Santa/shoulder.psd","ba0304d138e1b3b4d822bf2e0caeba7d");
		AddTexture("Assets/Santa/Bike/Santa/leg_upper.psd","7a15e4f272066374eacdc44055f21863");
		AddTexture("Assets/Santa/Bike/Santa/arm.psd","6cc6e6667449eb845b678e3000bcf6cf");
		AddTexture("Assets/Santa/Bike/Santa/body.psd","2e70f38b22af5f64985db55ce8d4205a");
		AddTexture("Assets/Santa/Bike/Santa/leg_lower.psd","90225a51efba32a4898964ff839be605");
		AddTexture("Assets/Santa/Bike/Santa/Heads/Head_Profile_Neutral.psd","13b65a94bb768224e8e67586c6145ffa");
		AddTexture("Assets/Santa/Bike/Santa/Sled1.psd","ecca4ca0d8aceda4995f6fba939b9708");
		AddTexture("Assets/Santa/Bike/Santa/Sled2.psd","ef260e2ed500f7d459b46709446dab92");
		AddTexture("Assets/Santa/Bike/Santa/Sled3.psd","34fb9960979f39b4382c9044eda9df0f");
		AddTexture("Assets/Santa/Bike/Santa/Sled4.psd","6e02fd7fbd97e784589c8091b96cced0");
		AddTexture("Assets/Santa/Bike/Santa/Sled5.psd","d6e9ffb689d231d43a3fa1f07b8c506c");
		AddTexture("Assets/Santa/Bike/Santa/Sled6.psd","3958b2497c8274747903e52c54d4c0d3");
		AddTexture("Assets/Santa/Bike/Santa/Sled7.psd","9693dc916a72f514195194bf7bb67a91");
		AddTexture("Assets/Santa/Bike/Santa/Sled8.psd","5700056d3a78d4742a07f4a16a2e6284");
		AddTexture("Assets/Santa/Bike/Santa/Sled9.psd","70320369f8d5d2445810a73d327a98da");
	}
		
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Walks the list in order and returns the identifier of the first path containing the
	/// argument; on no match it logs an error and returns null, so callers must handle null. A null
	/// argument makes String.Contains throw ArgumentNullException.
	/// </summary>
	public string GetGUID(string texture) {
		foreach (TextureGUID textureGUID in textures) {
			// Substring test, not equality: "Sled1.psd" finds "Assets/Santa/Bike/Santa/Sled1.psd".
			if (textureGUID.texture.Contains(texture)) {
				return textureGUID.GUID;
			}
		}
		
		Debug.LogError ("Did not find GUID for texture " + texture);
		return null;
	}
	
	/// <summary>
	/// Appends the pair only if no stored path contains this one, so a repeated path is ignored and
	/// the first identifier given for it is kept.
	/// </summary>
	public void AddTexture(string texture, string GUID) {
		if (!IsTextureInList(texture)) {
			// Declared without new; both fields are assigned before the struct is copied into the
			// list, which C# requires for a struct local.
			TextureGUID textureGUID;
			textureGUID.texture = texture;
			textureGUID.GUID = GUID;
			
			textures.Add(textureGUID);
		}	
	}
	
	/// <summary>
	/// Uses the same substring rule as GetGUID: true when any stored path contains the argument, so
	/// an exact repeat and any fragment of a stored path both count as present.
	/// </summary>
	bool IsTextureInList(string texture) {
		foreach (TextureGUID textureGUID in textures) {
			if (textureGUID.texture.Contains(texture)) {
				return true;
			}
		}
		
		return false;
	}
}
