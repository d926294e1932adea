/*
 * Holds nine integer settings, each set to 1 by the constructor, so a new instance starts with
 * every one of them at 1 until a caller overwrites it.
 */
using Module;

namespace Packet2
{
	#region Config.s
	class Config
	{
		/// <summary>
		/// The constructor gives every property the same starting value, so a caller only needs to
		/// assign the settings it changes.
		/// </summary>
		public Config()
		{
			this.battle = 1;
			this.operate = 1;
			this.from_support = 1;
			this.friend = 1;
			this.training = 1;
			this.tp = 1;
			this.support = 1;
			this.ap = 1;
			this.notice = 1;
		}
		
		public int battle
		{
			get;
			set;
		}

		public int operate
		{
			get;
			set;
		}

		public int from_support
		{
			get;
			set;
		}

		public int friend
		{
			get;
			set;
		}
		
		public int training
		{
			get;
			set;
		}

		public int tp
		{
			get;
			set;
		}

		public int support
		{
			get;
			set;
		}

		public int ap
		{
			get;
			set;
		}

		public int notice
		{
			get;
			set;
		}
	}
	#endregion
}
