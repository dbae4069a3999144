/*
 * Implements ISyncStatement for the JalreLor channel by routing each interface call to a private
 * Download overload chosen by argument count. GetList passes an empty path. Both ImportStatement
 * overloads return the integer their overload produces, which is a local counter set to zero.
 */
using System;

using Tiger.EShop.Entity;
using Tiger.Common;
using System.Windows.Forms;

using UnionMallEntity;
using UnionMallBll;
using System.Data.OleDb;
 

namespace UnionMallSync.JalreLor
{
    public class JalreLorStatement : Handler, ISyncStatement
    {
      

       
        #region ISyncStatement 成员

        public void GetList()
        {
            Download(string.Empty);
        }
       public int ImportStatement(string fileName, string statementType)
        {
            return Download(fileName, statementType);
        }
        public int ImportStatement(string fileName, string statementType, string batchID)
        {
            return Download(fileName, statementType, batchID);

        }
       

        #endregion
        private void Download(String path)
        {
         

        }
       
        private int Download(string fileName, string statementType)
        {
            int i = 0;
            
            return i;
        }
        private int Download(string fileName, string statementType, string batchID)
        {
            int i = 0;
           
            return i;
        }

    }
}
