/*
 * Maps one row of the user table. Each column setter raises change events and records its property
 * name in ModifiedFields, which the data context's submit step reads through reflection and clears
 * once the reply confirms the row.
 */
namespace pelnero
{
	using System;
	using System.Linq.Expressions;

	[Table(Name="user", Schema="pelnero")]
	public class user : IUNotifyPropertyChanging, IUNotifyPropertyChanged
	{
		
		public user()
		{
		}
		
		private int _id;
		
		private int _figureId;
		
		#region 同步表格修改需要,比如添加一个字段名为llname; SendPropertyChanged("llname");拷贝此段代码到你想要添加的地方,作为你的修改属性;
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
		
		/// <summary>
		/// IsDbGenerated marks this as the column SubmitChanges fills from the server reply. A new
		/// value written there also puts "id" back into ModifiedFields.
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
				if ((this._id != value))
				{
					this.SendPropertyChanging();
					this._id = value;
					this.SendPropertyChanged("id");
				}
			}
		}
		
		[Column(Storage="_figureId", DbType="int(11)", CanBeNull=false)]
		public int figureId
		{
			get
			{
				return this._figureId;
			}
			set
			{
				if ((this._figureId != value))
				{
					this.SendPropertyChanging();
					this._figureId = value;
					this.SendPropertyChanged("figureId");
				}
			}
		}

		/// <summary>
		/// Sends one shared args instance with an empty name, so listeners cannot tell which
		/// property is about to change.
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
			// Names are appended followed by ", ", so setting figureId on a fresh entity gives
			// "figureId, ". Duplicate detection is left to StringExtensions.IsMatchStringArray
			// with ',' as the separator.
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
