/*
 * Completes a challenge when TFRagdollHead reports that an object tagged objectTagName fell on the
 * head, and resets the challenge on each level reset. Both subscriptions exist only while the
 * component is enabled.
 */
using System;
using UnityEngine;

public class TFChallangeObjectFallOnHead:TFChallengeBase
{
	public string objectTagName;

	void Start()
	{
		GetChallengeInfo();
	}

	void Update()
	{
	}

	void OnEnable()
	{

		TFRagdollHead.ObjectFallOnHeadEvent += ObjectFallOnHead;
		TFGameMgr.ResetLevelEvent += Reset;
	}

	void OnDisable()
	{

		TFRagdollHead.ObjectFallOnHeadEvent -= ObjectFallOnHead;
		TFGameMgr.ResetLevelEvent -= Reset;
	}
	
	void ObjectFallOnHead(string objectTag)
	{
		if (objectTag.Equals(objectTagName))
		{
			ChallengeCompleted();
		}
	}

	void Reset()
	{
		ResetLevelChallenge();
	}
	
	
	//display text
	public override string GetString()
	{
		return Language.Get("Challenge_Rock_Fall_On_Head");
	}
	
	

	public override bool GetProgress(out float amount, out float total)
	{
		// Progress is either 0 or 1 out of 1.
		total = 1;
		if (challengeCompleted)
		{
			amount = 1;
		}
		else
		{
			amount = 0;
		}
		return false;
	}
}
