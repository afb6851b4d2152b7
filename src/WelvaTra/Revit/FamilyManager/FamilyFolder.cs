/*
 * A bindable settings entry for one folder: whether it is used, whether its subfolders are
 * included, and its path. Each setter raises a change notification only when the value actually
 * changes. Equality compares both flags and the path, ignoring case in the path, and the hash code
 * follows the same rule. DeepCopy builds an independent instance with the same three values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using WelvaTra.Shared.Revit;

namespace WelvaTra.Revit.FamilyManager
{
    [Serializable]
    public class FamilyFolder: BindableBase, IDeepCopy<FamilyFolder>, IEquatable<FamilyFolder>
    {
        private bool _isChecked = true;
        [Display(Name = "Use Folder")]
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value.Equals(_isChecked)) return;
                _isChecked = value;
                OnPropertyChanged();
            }
        }

        private bool _includeSubfolders = true;
        [Display(Name = "Include Subfolders")]
        public bool IncludeSubfolders
        {
            get => _includeSubfolders;
            set
            {
                if (value.Equals(_includeSubfolders)) return;
                _includeSubfolders = value;
                OnPropertyChanged();
            }
        }

        private string _folderPath;
        [Display(Name = "Folder")]
        public string FolderPath
        {
            get => _folderPath;
            set
            {
                // string.Equals here is ordinal and case-sensitive, so changing only the letter
                // case of the path still notifies, even though equality would treat the old and
                // new folder as equal.
                if (string.Equals(value, _folderPath)) return;
                _folderPath = value;
                OnPropertyChanged();
            }
        }

        public FamilyFolder()
        {

        }

        public FamilyFolder(string folderPath)
        {
            // Assigns the backing field directly, so no change notification is raised during
            // construction.
            _folderPath = folderPath;
        }

        public FamilyFolder DeepCopy()
        {
            // The object initializer writes the private fields of the new instance, which is
            // allowed within the same class, so the copy raises no notifications.
            return new FamilyFolder(_folderPath)
            {
                _isChecked = _isChecked,
                _includeSubfolders = _includeSubfolders
            };
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime-type match is required, so an instance of a derived type never
            // equals a plain FamilyFolder.
            if (obj.GetType() != GetType()) return false;
            return Equals((FamilyFolder)obj);
        }

        public virtual bool Equals(FamilyFolder other)
        {
            // Overload resolution picks the static FamilyFolder overload, which is more specific
            // than the object one.
            return Equals(this, other);
        }

        public static bool Equals(object left, object right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (right is null) return false;
            if (left is null) return false;
            // Both types are checked before casting, so the cast below cannot throw.
            if (left.GetType() != right.GetType()) return false;
            return Equals((FamilyFolder)left, (FamilyFolder)right);
        }

        public static bool Equals(FamilyFolder left, FamilyFolder right)
        {
            if (ReferenceEquals(left, right)) return true;
            if (right is null) return false;
            if (left is null) return false;
            return left._isChecked == right._isChecked && left._includeSubfolders == right._includeSubfolders && left._folderPath.EqualsIgnoreCase(right._folderPath);
        }

        public static bool operator ==(FamilyFolder left, FamilyFolder right)
        {
            // Routing through the static Equals makes two null operands equal and one null operand
            // unequal.
            return Equals(left, right);
        }

        public static bool operator !=(FamilyFolder left, FamilyFolder right)
        {
            return !Equals(left, right);
        }

        public override int GetHashCode()
        {
            // unchecked lets the repeated multiplication wrap on overflow instead of throwing.
            unchecked
            {
                var hashCode = _isChecked.GetHashCode();
                hashCode = (hashCode*397) ^ _includeSubfolders.GetHashCode();
                // A null path contributes 0, and the OrdinalIgnoreCase hash gives paths that
                // differ only in case the same value.
                hashCode = (hashCode*397) ^ (_folderPath != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_folderPath) : 0);
                return hashCode;
            }
        }
    }
}
