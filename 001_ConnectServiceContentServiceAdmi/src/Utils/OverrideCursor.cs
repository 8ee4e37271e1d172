/*
 * Shows a cursor for the span of a using block and supports nesting through a static stack shared
 * by all instances. Each instance pushes its cursor, and disposing restores the cursor beneath it.
 */
using System.Windows.Input;

using Cursors = System.Windows.Input.Cursors;

namespace Connect.Service.ContentService.Admin.Utils
{
   using System;
   using System.Collections.Generic;

   public class OverrideCursor : IDisposable
   {
      public OverrideCursor( Cursor changeToCursor )
      {
         s_Stack.Push( changeToCursor );

         if ( Mouse.OverrideCursor != changeToCursor )
         {
            Mouse.OverrideCursor = changeToCursor;
         }
      }

      public void Dispose()
      {
         // Pop removes the top entry whichever instance is disposed, so instances must be disposed
         // in reverse order; an empty stack gives null, which clears the override.
         s_Stack.Pop();

         Cursor c = s_Stack.Count > 0 ? s_Stack.Peek() : null;
         if ( c != Mouse.OverrideCursor )
         {
            Mouse.OverrideCursor = c;
         }
      }

      private static Stack<Cursor> s_Stack = new Stack<Cursor>();
   }
}
