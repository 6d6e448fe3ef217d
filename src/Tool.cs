/*
 * Runs the export. It frees a fixed result path and groups every 3D solid on layer "0" of the
 * working drawing by owning block table record. EntityBlocks.ToWblock then writes the result. An
 * existing result is kept as a .bak file; when neither that nor deleting it works, the user is
 * alerted and nothing is exported.
 */
using System.IO;
using Export3dSolids.Objects;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;

namespace Export3dSolids
{
    class Tool
    {
        public static void RunTool()
        {

            #region Preparations
            // Path and layer are fixed; the backup name swaps .dwg for .bak.
            string _resultDwgName = @"c:\Temp\result.dwg";
            string _ExclusiveLayerName = "0";
            bool _fileCanBeWritten = true;
            // Cases: with a deletable result.bak, it is removed and result.dwg becomes the backup.
            // If result.bak cannot be deleted, result.dwg is deleted instead and no backup is
            // made. If that also fails, the flag stays false and the run stops.
            if (File.Exists(_resultDwgName))
            {
                string _backupName = _resultDwgName.Replace(".dwg", ".bak");
                if (File.Exists(_backupName))
                {
                    try
                    {
                        File.Delete(_backupName);
                    }
                    catch
                    {
                        _fileCanBeWritten = false;
                    }

                }
                if (!_fileCanBeWritten)
                {
                    try
                    {
                        File.Delete(_resultDwgName);
                        _fileCanBeWritten = true;
                    }
                    catch
                    {

                    }
                }
                if (_fileCanBeWritten && File.Exists(_resultDwgName))
                {
                    File.Move(_resultDwgName, _backupName);

                }

            }
            if (!_fileCanBeWritten)
            {
                // The German alert says the result file cannot be written and the run is aborted.
                Application.ShowAlertDialog("Ergebnisdatei kann nicht geschrieben werden!" + "\n" +"\n" +"ABBRUCH!");
                return;
            }
            Database _db = HostApplicationServices.WorkingDatabase;
            
            EntityBlocks _entityBlocks=new EntityBlocks();
            #endregion

            // Read-only scan; this transaction is never committed.
            using (Transaction _tr = _db.TransactionManager.StartTransaction())
            {
                using (BlockTable _bt = (BlockTable)_tr.GetObject(_db.BlockTableId, OpenMode.ForRead))
                {
                    // Every record is scanned, model space and layouts included; ToParent later
                    // exports only solids that reach model space.
                    foreach (ObjectId _btrId in _bt)
                    {
                        using (BlockTableRecord _btre = (BlockTableRecord)_tr.GetObject(_btrId, OpenMode.ForRead))
                        {
                            // Only direct references to this record; ToParent follows the chain
                            // upward.
                            ObjectIdCollection _brIds = _btre.GetBlockReferenceIds(true, true);
                            EntityBlock _e = null;
                            foreach (ObjectId _entId in _btre)
                            {
                                using (Entity _ent = (Entity)_tr.GetObject(_entId, OpenMode.ForRead))
                                {
                                    // Exact, case-sensitive layer name match.
                                    if (_ent.Layer == _ExclusiveLayerName)
                                    {
                                        // IsAssignableFrom also accepts types derived from
                                        // Solid3d.
                                        if (typeof(Solid3d).IsAssignableFrom(_ent.GetType()))
                                        {
                                            // One EntityBlock per record, created at its first
                                            // matching solid, so records without such solids add
                                            // nothing.
                                            if (_e == null)
                                            {
                                                _e = new EntityBlock();
                                                foreach (ObjectId _brId in _brIds)
                                                {
                                                    _e.BlockReferenceIds.Add(_brId);
                                                }
                                                _entityBlocks.Add(_e);
                                            }
                                            _e.EntityIds.Add(_entId);
                                            
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            _entityBlocks.ToWblock(_db, _resultDwgName);



        }

    }
}
