/*
 * Holds the display state of one collection target: name, protocol, server and disk counts,
 * optional type and status. The counts, type and status raise PropertyChanged on each set, so
 * bound views update. Name and Protocol raise nothing, so changes to them after binding are not
 * shown.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DotNetPLog;
using SeltaRio.Enums;
using SeltaRio.Utility.Helper;
using Strings = DotNetPLog.Strings;

namespace SeltaRio.SyvoVel.CollectorRun.Impl
{
	/// <summary>
	/// Base implementation of <see cref="ITargetViewModel"/>
	/// </summary>
	public class BaseTargetViewModel : INotifyPropertyChanged, ITargetViewModel
	{
		#region Private Fields

		private TargetStatus _status;
		/// <summary>
		/// Type starts as null and stays null until assigned.
		/// </summary>
		private TargetType? _type;
		private int _diskCount;
		private int _serverCount;

		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Target Default Properties

		public string Name { get; set; }
		public TargetProtocol Protocol { get; set; }
		public int ServerCount
		{
			get => _serverCount;
			set
			{
				_serverCount = value;
				NotifyPropertyChanged();
			}
		}
		public int DiskCount
		{
			get => _diskCount;
			set
			{
				_diskCount = value;
				NotifyPropertyChanged();
			}
		}
		public TargetType? Type
		{
			get => _type;
			set
			{
				_type = value;
				NotifyPropertyChanged();
			}
		}
		public TargetStatus Status
		{
			get => _status;
			set
			{
				_status = value;
				NotifyPropertyChanged();
			}
		}
		#endregion

		#region INotifyPropertyChanged
		/// <summary>
		/// CallerMemberName fills in the calling property's name, so each setter raises the event
		/// for itself without a string literal.
		/// </summary>
		protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		#endregion
	}
}
