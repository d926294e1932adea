/*
 * Tracks one timed production run of an operate building and the three goods it yields. SetData
 * turns the server's second counts into a wall-clock deadline in tickTime. Polling CompleteCheck
 * counts remaining down; at zero it moves tickTime to the expiry deadline, which ExpiredCheck then
 * counts down before expiring every goods entry. ExpiredCheck and SetIconPos index goods 0 to 2,
 * so SetData must have run first to pad the list to three.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class OperateBuildingInfo
{
	DateTime tickTime{ set; get; }

	int remaining;
	int operateTime;
	bool complete;
	bool isExpired;
	int expireTime;

    public int remainingTime { get { return remaining; } }
    public bool isComplete { get { return complete; } }
    /// <summary>
    /// Fraction of the run elapsed; for example, operateTime 100 with remaining 25 gives 0.75. It
    /// stays 0 when operateTime is zero to avoid dividing by zero.
    /// </summary>
    public float progress { get { return (0 < operateTime) ? (1f - ((float)remaining / (float)operateTime)) : (0f); } }

    public List<GoodsInfo> goods { get; set; }
    /// <summary>
    /// True only with exactly three goods that are all created; isReceiveAll below applies the same
    /// rule to received.
    /// </summary>
    public bool isCreatedAll { get { return ((null != goods && goods.Count.Equals(3) && goods[0].isCreated && goods[1].isCreated && goods[2].isCreated) ? true : false); } }
    public bool isReceiveAll { get { return ((null != goods && goods.Count.Equals(3) && goods[0].isReceived && goods[1].isReceived && goods[2].isReceived) ? true : false); } }

    public OperateBuildingInfo()
    {
        this.remaining = 0;
		this.expireTime = 0;
		this.operateTime = 0;
		this.isExpired = false;
		this.complete = false;

		this.tickTime = new DateTime();
        this.goods = new List<GoodsInfo>();
    }

    public void SetData(Packet2.ContinueData data)
    {
		isExpired = false;
		complete = false;

		operateTime = data.total_end_time_second;
		remaining = data.end_time_second;
		// Stored relative to the end of production; for example, end 60 and expire 300 leave 240
		// seconds after completion.
		expireTime = data.expire_time_second - remaining;

		tickTime = DateTime.Now.AddSeconds(remaining);

        if (goods.Count < 3)
        {
            for(int i=0, num=(3 - goods.Count); i<num; i++)
            {
                goods.Add(new GoodsInfo());
            }
        }
    }

    public bool CompleteCheck()
    {
		if(false == complete)
		{
			if(0 < remaining)
			{
				// DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds,
				// truncated toward zero.
				long tick = tickTime.Ticks - DateTime.Now.Ticks;
				remaining = (int)(tick / 10000000);
			}
			else
			{
				complete = true;

				// Here remaining is zero or negative, so any overshoot is taken from the expiry
				// window; for example, -2 with expireTime 240 leaves 238.
				expireTime += remaining;

				remaining = 0;
				tickTime = DateTime.Now.AddSeconds(expireTime);
			}
		}
		return complete;
    }

    public bool ExpiredCheck()
	{
        // Each goods entry is updated on every call, even after the run has expired.
        for (int i = 0; 3 > i; i++)
        {
            goods[i].Update();
        }

		if(false == isExpired)
		{
			if(0 < expireTime)
			{
				long tick = tickTime.Ticks - DateTime.Now.Ticks;
				expireTime = (int)(tick / 10000000);
			}
			else
			{
				expireTime = 0;
				isExpired = true;
				for (int i = 0; 3 > i; i++)
				{
					goods[i].Expire();
				}
			}
		}
		return isExpired;
	}

    public void SetIconPos(Camera camera2d, Camera camera3d)
    {
        if (null != camera2d && null != camera3d)
        {
            for (int i = 0; 3 > i; i++)
            {
                goods[i].IconBindView(camera2d, camera3d);
            }
        }
    }
}
