/*
 * Maps one row of the you_things table: string descriptors, integer sex, version and count
 * columns, and an isDel flag. Each setter follows the same pattern: skip when unchanged, raise
 * PropertyChanging with a shared empty-named argument, store the value, then record the name in
 * ModifiedFields and raise PropertyChanged. Only id is marked IsDbGenerated. After a confirmed
 * submit, PelneRoDataContext.SubmitChanges therefore writes the server-assigned value into id
 * alone, converting the reply text with System.TypeExtensions.ConvertSimpleType. The names passed
 * to SendPropertyChanged are literal strings, so renaming a property without updating its string
 * leaves ModifiedFields listing the old name.
 */
namespace pelnero
{
	using System;
	using System.Linq.Expressions;

	[Table(Name="you_things", Schema="pelnero")]
	public class you_things : IUNotifyPropertyChanging, IUNotifyPropertyChanged
	{
		
		public you_things()
		{
		}
		
		private int _id;
		
		private string _thingsType;
		
		private string _thingsName;
		
		private string _thingsPreview;
		
		private string _againstThingsInfo;
		
		private string _againstBodyInfo;
		
		private int _thingsSex;
		
		private int _thingsVersion;
		
		private string _thingsTitle;
		
		private string _ex2;
		
		private int _thingsCount;
		
		private sbyte _isDel;
		
		#region 同步表格修改需要,比如添加一个字段名为llname; SendPropertyChanged("llname");拷贝此段代码到你想要添加的地方,作为你的修改属性;
        /// <summary>
        /// Grows by one "name, " entry for each distinct property changed. For example, changing
        /// thingsName then thingsCount gives "thingsName, thingsCount, " when the match helper
        /// finds neither already listed.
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
		
		/// <summary>
		/// Static, so a single instance is shared by every you_things object and every property.
		/// </summary>
		private static UPropertyChangingEventArgs emptyChangingEventArgs = new UPropertyChangingEventArgs(String.Empty);
		
		public event EventHandler<UPropertyChangingEventArgs> PropertyChanging;
		
		public event EventHandler<UPropertyChangedEventArgs> PropertyChanged;
		
		/// <summary>
		/// SubmitChanges reads only IsDbGenerated from these column attributes, and uses it to
		/// choose the property that receives the returned id.
		/// </summary>
		[Column(Storage="_id", DbType="int(11)", CanBeNull=false, IsPrimaryKey=true, IsDbGenerated=true)]
		public int id
		{
			get
			{
				return this._id;
			}
			set
			{
				// The default 0 counts as a stored value, so assigning 0 to a fresh entity is
				// ignored as no change.
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		[Column(Storage="_thingsType", DbType="varchar(255)", CanBeNull=false)]
		public string thingsType
		{
			get
			{
				return this._thingsType;
			}
			set
			{
				if ((this._thingsType != value))
				{
					this.SendPropertyChanging();
					this._thingsType = value;
					this.SendPropertyChanged("thingsType");
				}
			}
		}
		
		[Column(Storage="_thingsName", DbType="varchar(255)", CanBeNull=false)]
		public string thingsName
		{
			get
			{
				return this._thingsName;
			}
			set
			{
				if ((this._thingsName != value))
				{
					this.SendPropertyChanging();
					this._thingsName = value;
					this.SendPropertyChanged("thingsName");
				}
			}
		}
		
		[Column(Storage="_thingsPreview", DbType="varchar(255)", CanBeNull=false)]
		public string thingsPreview
		{
			get
			{
				return this._thingsPreview;
			}
			set
			{
				if ((this._thingsPreview != value))
				{
					this.SendPropertyChanging();
					this._thingsPreview = value;
					this.SendPropertyChanged("thingsPreview");
				}
			}
		}
		
		/// <summary>
		/// Unlike the three string columns above it, this one lacks CanBeNull=false, so null is an
		/// expected value here.
		/// </summary>
		[Column(Storage="_againstThingsInfo", DbType="varchar(255)")]
		public string againstThingsInfo
		{
			get
			{
				return this._againstThingsInfo;
			}
			set
			{
				if ((this._againstThingsInfo != value))
				{
					this.SendPropertyChanging();
					this._againstThingsInfo = value;
					this.SendPropertyChanged("againstThingsInfo");
				}
			}
		}
		
		[Column(Storage="_againstBodyInfo", DbType="varchar(255)")]
		public string againstBodyInfo
		{
			get
			{
				return this._againstBodyInfo;
			}
			set
			{
				if ((this._againstBodyInfo != value))
				{
					this.SendPropertyChanging();
					this._againstBodyInfo = value;
					this.SendPropertyChanged("againstBodyInfo");
				}
			}
		}
		
		/// <summary>
		/// Integer columns such as this, thingsVersion and thingsCount start at 0, so setting 0 on
		/// a new entity raises nothing and is not recorded.
		/// </summary>
		[Column(Storage="_thingsSex", DbType="int(11)", CanBeNull=false)]
		public int thingsSex
		{
			get
			{
				return this._thingsSex;
			}
			set
			{
				if ((this._thingsSex != value))
				{
					this.SendPropertyChanging();
					this._thingsSex = value;
					this.SendPropertyChanged("thingsSex");
				}
			}
		}
		
		[Column(Storage="_thingsVersion", DbType="int(11)", CanBeNull=false)]
		public int thingsVersion
		{
			get
			{
				return this._thingsVersion;
			}
			set
			{
				if ((this._thingsVersion != value))
				{
					this.SendPropertyChanging();
					this._thingsVersion = value;
					this.SendPropertyChanged("thingsVersion");
				}
			}
		}
		
		[Column(Storage="_thingsTitle", DbType="varchar(255)")]
		public string thingsTitle
		{
			get
			{
				return this._thingsTitle;
			}
			set
			{
				if ((this._thingsTitle != value))
				{
					this.SendPropertyChanging();
					this._thingsTitle = value;
					this.SendPropertyChanged("thingsTitle");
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
		
		[Column(Storage="_thingsCount", DbType="int(11)", CanBeNull=false)]
		public int thingsCount
		{
			get
			{
				return this._thingsCount;
			}
			set
			{
				if ((this._thingsCount != value))
				{
					this.SendPropertyChanging();
					this._thingsCount = value;
					this.SendPropertyChanged("thingsCount");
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
				if ((this._isDel != value))
				{
					this.SendPropertyChanging();
					this._isDel = value;
					this.SendPropertyChanged("isDel");
				}
			}
		}

		/// <summary>
		/// Handlers receive no property name; code that needs the name must listen to
		/// PropertyChanged instead.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		/// <summary>
		/// Called only after the backing field is updated, so PropertyChanged handlers read the new
		/// value.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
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
