/*
 * Read-only patient record; admit date and birth date are nullable, while age is a float.
 */
using System;

namespace GalvoZa.BMXNet.Model {
	public interface Patient {
		string Ien { get;  }
		string HealthRecordNumber { get;  }
		string PatientName { get;  }
		DateTime? AdmitDate { get;  }
		float Age { get;  }
		DateTime? Dob { get;  }
		string PrimaryProvider { get;  }
		string Sex { get;  }
		string Ssn { get;  }
	}
}
