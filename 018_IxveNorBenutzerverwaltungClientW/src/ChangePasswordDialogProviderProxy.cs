/*
 * Lets a caller open the change-password dialog for the signed-in user with no arguments. The
 * constructor stores the dialog provider and the current-user provider once, and both are exposed
 * read-only.
 */
using System;
using IxveNor.Abstractions;
using IxveNor.SessionManagement.Client.Wpf.ChangePassword;
using System.Diagnostics.CodeAnalysis;

namespace IxveNor.Benutzerverwaltung.Client.Wpf
{
    public class ChangePasswordDialogProviderProxy
    {
        public ChangePasswordDialogProviderProxy(ChangePasswordDialogProvider changePasswordDialogProvider, ICurrentUserProvider currentUserProvider)
        {
            this.ChangePasswordDialogProvider = changePasswordDialogProvider;
            this.CurrentUserProvider = currentUserProvider;
        }

        public ChangePasswordDialogProvider ChangePasswordDialogProvider { get; }

        public ICurrentUserProvider CurrentUserProvider { get; }

        [Obsolete("Diese Funktion ist nur für Delphi")]
        public void ShowPasswortAendernDialog()
        {
            // The user name and display name are read from CurrentUserProvider at each call, so
            // they reflect the current user when the dialog opens. The third argument is always
            // false.
            this.ChangePasswordDialogProvider.ShowPasswortAendernDialogAsync(this.CurrentUserProvider.UserName, CurrentUserProvider.UserDisplayName, false);
        }
    }
}
