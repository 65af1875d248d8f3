using System.Windows;
using System.ComponentModel;

namespace FennoRa.Extended
{
	/// <summary>
	/// Represents the base type editor. The editor is a user control used for editing properties.
	/// </summary>
	public interface ITypeEditorControl
	{
		/// <summary>
		/// Verifies whether the type editor supports a specific property.
		/// </summary>
		/// <param name="Property"> The <see cref="PropertyAttribute"/> used for verification.</param>
		/// <returns>true if the type editor supports the specific property; otherwise, false.</returns>
		bool Supports(PropertyAttribute Property);

		/// <summary>
		/// Attaches a <see cref="PropertyAttribute"/>.
		/// </summary>
		/// <param name="property">The <see cref="PropertyAttribute"/> to attach.</param>
		void Attach(PropertyAttribute property);

		/// <summary>
		/// Detaches a <see cref="PropertyAttribute"/>.
		/// </summary>
		/// <param name="property">The <see cref="PropertyAttribute"/> to detach.</param>
		void Detach(PropertyAttribute property);

		/// <summary>
		/// Creates an <see cref="ITypeEditorControl"/>.
		/// </summary>
		/// <returns>An <see cref="ITypeEditorControl"/>.</returns>
		ITypeEditorControl Create();

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		event PropertyChangedEventHandler ValueChanged;
	}

	/// <summary>
	/// Represents the base type editor. The editor is a user control used for editing properties.
	/// </summary>
	public interface ITypeMutipleEditorControl : ITypeEditorControl
	{
		/// <summary>
		/// Attaches a <see cref="PropertyGroup"/>.
		/// </summary>
		/// <param name="group">The <see cref="PropertyGroup"/> to attach.</param>
		void Attach(PropertyGroup group);

		/// <summary>
		/// Sets the default editor value.
		/// </summary>
		void SetDefaultValue();
	}
}
