/*
 * Maps one row of the you_figure_info table, linked to a user through userId, with several string
 * columns and an isDel flag. Each setter compares the new value with the stored one. Only on a
 * real change does it raise PropertyChanging, store the value, and call SendPropertyChanged, which
 * adds the name to ModifiedFields and raises PropertyChanged. PelneRoDataContext.SubmitChanges
 * reads and resets ModifiedFields by looking it up by name through reflection, so the property
 * must keep that name.
 */
namespace pelnero
{
	using System;
	using System.Linq.Expressions;

	[Table(Name="you_figure_info", Schema="pelnero")]
	public class you_figure_info : IUNotifyPropertyChanging, IUNotifyPropertyChanged
	{
		
		public you_figure_info()
		{
		}
		
		private int _id;
		
		private int _userId;
		
		private string _facInfo;
		
		private string _things;
		
		private string _ex1;
		
		private string _ex2;
		
		private sbyte _isDel;
		
		#region 同步表格修改需要,比如添加一个字段名为llname; SendPropertyChanged("llname");拷贝此段代码到你想要添加的地方,作为你的修改属性;
        /// <summary>
        /// Starts empty, so a newly built entity reports no modified columns until a setter runs
        /// with a differing value.
        /// </summary>
        private string _modifiedFields = string.Empty;

        public string ModifiedFields
        {
            get
            {
                return this._modifiedFields;
            }
            set
            {
                this._modifiedFields = value;
            }
        }
		#endregion
		
		private static UPropertyChangingEventArgs emptyChangingEventArgs = new UPropertyChangingEventArgs(String.Empty);
		
		public event EventHandler<UPropertyChangingEventArgs> PropertyChanging;
		
		public event EventHandler<UPropertyChangedEventArgs> PropertyChanged;
		
		[Column(Storage="_id", DbType="int(11)", CanBeNull=false, IsPrimaryKey=true, IsDbGenerated=true)]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				// Assigning the current value raises no events and leaves ModifiedFields
				// unchanged.
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		[Column(Storage="_userId", DbType="int(11)", CanBeNull=false)]
		public int userId
		{
			get
			{
				return this._userId;
			}
			set
			{
				if ((this._userId != value))
				{
					this.SendPropertyChanging();
					this._userId = value;
					this.SendPropertyChanged("userId");
				}
			}
		}
		
		[Column(Storage="_facInfo", DbType="varchar(255)", CanBeNull=false)]
		public string facInfo
		{
			get
			{
				return this._facInfo;
			}
			set
			{
				// Strings are compared by value, so setting an equal string from another instance
				// is not treated as a change.
				if ((this._facInfo != value))
				{
					this.SendPropertyChanging();
					this._facInfo = value;
					this.SendPropertyChanged("facInfo");
				}
			}
		}
		
		[Column(Storage="_things", DbType="varchar(255)", CanBeNull=false)]
		public string things
		{
			get
			{
				return this._things;
			}
			set
			{
				if ((this._things != value))
				{
					this.SendPropertyChanging();
					this._things = value;
					this.SendPropertyChanged("things");
				}
			}
		}
		
		/// <summary>
		/// This column, like ex2, lacks CanBeNull=false. Every string backing field here, including
		/// facInfo and things, starts as null until it is assigned.
		/// </summary>
		[Column(Storage="_ex1", DbType="varchar(255)")]
		public string ex1
		{
			get
			{
				return this._ex1;
			}
			set
			{
				if ((this._ex1 != value))
				{
					this.SendPropertyChanging();
					this._ex1 = value;
					this.SendPropertyChanged("ex1");
				}
			}
		}
		
		[Column(Storage="_ex2", DbType="varchar(255)")]
		public string ex2
		{
			get
			{
				return this._ex2;
			}
			set
			{
				if ((this._ex2 != value))
				{
					this.SendPropertyChanging();
					this._ex2 = value;
					this.SendPropertyChanged("ex2");
				}
			}
		}
		
		[Column(Storage="_isDel", DbType="tinyint(4)", CanBeNull=false)]
		public sbyte isDel
		{
			get
			{
				return this._isDel;
			}
			set
			{
				// The tinyint(4) column is held as a signed byte, so it ranges from -128 to 127.
				if ((this._isDel != value))
				{
					this.SendPropertyChanging();
					this._isDel = value;
					this.SendPropertyChanged("isDel");
				}
			}
		}

		/// <summary>
		/// Raised before the field is written, so handlers still read the old value through the
		/// getter.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			// The name is recorded before PropertyChanged fires, so a handler already finds it in
			// ModifiedFields.
			if (!StringExtensions.IsMatchStringArray(propertyName, this._modifiedFields, ','))
            {
                this._modifiedFields += propertyName + ", ";
            }

            if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new UPropertyChangedEventArgs(propertyName));
			}
		}
	}
}
