/*
 * Editable architecture setting for a Raspberry Pi runtime, shown in a property grid. The
 * constructor reads from the RaspberryPi instance the CPU architecture reported by lscpu, which
 * loaders (armhf, aarch64) are present, and the current architecture. Each assignment to Arch is
 * checked against those facts and turns saving on or off through the callback. Save writes the
 * value back through SetArch and clears the dirty flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace PELTELOR.ElreVia.RuntimeDeployTool
{
	/// <summary>
	/// Diese Klasse stellt die zu ändernden Properties der Raspberry PI ELREVIA Runtime dar.
	/// </summary>
	public class RaspberryProperties : IEditableProperties
	{
		private readonly Action<bool> SetSaveEnabled;
		private RaspberryPi Instance;
		private bool hasLoaderAarch64;
		private bool hasLoaderArmhf;
		private string lscpuArch;
		/// <summary>
		/// Stays false while the constructor assigns Arch, so loading the current value does not
		/// mark the properties as changed.
		/// </summary>
		private bool initFinished = false;
		private bool isDirty = false;

		public RaspberryProperties(Action<bool> setSaveEnabled, RaspberryPi instance)
		{
			this.SetSaveEnabled = setSaveEnabled;
			this.Instance = instance;

			//get lscpu cpuarch
			Instance.GetRaspiConfiguration(out this.lscpuArch, out string _cpufamily, out this.hasLoaderArmhf, out this.hasLoaderAarch64);
			// Assigning through the property runs validate, so the save state matches the loaded
			// architecture from the start.
			this.Arch = Instance.ReadArch();
			initFinished = true;
		}

		private class ArchConverter : FixedDropdownFormatter
		{
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
			{
				return new StandardValuesCollection(new List<string> { "armv6l", "armv7l", "aarch64" });
			}
		}
		private string _arch;
		[LocalizedDisplayName("ConfigureRaspi_ArchitectureLabel")]
		[CategoryLocalizer("ConfigureRaspi_PropertyGrid_Category_Raspi", typeof(Resources))]
		[DescriptionLocalizer("ConfigureRasp_PropertyGrid_Description_Runtime", typeof(Resources))]
		[TypeConverter(typeof(ArchConverter))]
		public string Arch
		{
			get { return GeneralUtils.EmptyIfNull(this._arch); }
			set
			{
				if(initFinished == true)
					isDirty = true;

				this._arch = value;
				validate();
			}
		}

		private string _errorProvider = "";
		public string GetErrorProviderText()
		{
			return _errorProvider;
		}
		public bool IsDirty()
		{
			return isDirty;
		}

		public bool Save()
		{
			// If SetArch fails, isDirty stays set and the change still counts as unsaved.
			if(!Instance.SetArch(Arch, false))
			{
				return false;
			}
			//clean
			isDirty = false;
			return true;
		}

		/// <summary>
		/// armv6l and armv7l need the armhf loader, armv7l is also refused on an armv6l CPU, and
		/// aarch64 needs the aarch64 loader; any other value enables saving. Example: armv7l with
		/// the armhf loader on an armv6l CPU gives the "(armv6 cpu)" message and disables saving.
		/// </summary>
		private void validate()
		{
			if(this.Arch == "armv6l" && !this.hasLoaderArmhf)
			{
				_errorProvider = String.Format(Resources.RaspberryWizard_Error_Wrongarch, Arch, "(aarch64 loader)");
				SetSaveEnabled(false);
			}
			else if(this.Arch == "armv7l")
			{
				if(!this.hasLoaderArmhf)
				{
					_errorProvider = String.Format(Resources.RaspberryWizard_Error_Wrongarch, Arch, "(aarch64 loader)");
					SetSaveEnabled(false);
				}
				else if(lscpuArch == "armv6l")
				{
					_errorProvider = String.Format(Resources.RaspberryWizard_Error_Wrongarch, Arch, "(armv6 cpu)");
					SetSaveEnabled(false);
				}
				else
				{
					SetSaveEnabled(true);
				}
			}
			else if(this.Arch == "aarch64" && !this.hasLoaderAarch64)
			{
				_errorProvider = String.Format(Resources.RaspberryWizard_Error_Wrongarch, Arch, "(armhf loader)");
				SetSaveEnabled(false);
			}
			else
			{
				SetSaveEnabled(true);
			}
		}
	}
}
