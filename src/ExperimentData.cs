/// <summary>
/// Holds the settings of an experiment
/// </summary>
public class ExperimentData
{
	#region Properties -----------------------------------

	/// <summary>
	/// Gets or sets the name of the experiment
	/// </summary>
	/// <value>The name.</value>
	public string Name {
		// All members are plain auto-properties. Nothing is validated, and the string members stay
		// null until they are assigned.
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the hash function to use to determine treatment
	/// </summary>
	/// <value>
	/// Hashing Method
	/// </value>
	public string HashMethod {
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the salt used for the hashing algorithm
	/// </summary>
	/// <value>The hashing salt</value>
	public string Salt {
		get;
		set;
	}

	/// <summary>
	/// Gets or sets the type of the experiment
	/// </summary>
	/// <value>The type of the experiment</value>
	public string Type {
		get;
		set;
	}

	/// <summary>
	/// Holds the holdout value that a user's hashin function must be less than
	/// for them to be in the test
	/// </summary>
	public int Value {
		// No range is enforced here; zero and negative values are stored exactly as given.
		get;
		set;
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ExperimentData"/> install
	/// only.  Anyone that fails this because we captured them without an APK giver should
	/// just default to treatment 501
	/// </summary>
	/// <value><c>true</c> if install only; otherwise, <c>false</c>.</value>
	public bool InstallOnly {
		get;
		set;
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ExperimentData"/> is holdout.
	/// Set to true if you do NOT want this experiment to pull users out
	/// </summary>
	/// <value><c>true</c> if allow holdout; otherwise, <c>false</c>.</value>
	public bool AllowHoldout {
		get;
		set;
	}
	#endregion
}
