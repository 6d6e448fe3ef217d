/*
 * Flattens nested blocks so that chosen solids end up as placed copies in model space, then writes
 * only those copies to a new drawing. An EntityBlock pairs solids sharing one owner record with
 * the references to that record. ToWblock drains the EntityBlocks work list through ToParent.
 * ToParent copies the solids one level up per reference and queues the copies again until they
 * land in model space.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Linq;

namespace Export3dSolids.Objects
{
    public class EntityBlock
    {
        /// <summary>
        /// Solids sharing one owner record; ToParent reads EntityIds[0] to find that owner.
        /// </summary>
        public List<ObjectId> EntityIds { get; set; }
        public List<ObjectId> BlockReferenceIds { get; set; }
        public EntityBlock()
        {
            EntityIds = new List<ObjectId>();
            BlockReferenceIds = new List<ObjectId>();

        }

    }
   

    public class EntityBlocks : List<EntityBlock>
    {
        /// <summary>
        /// Model-space solids, originals or transformed copies, that are handed to Wblock.
        /// </summary>
        private ObjectIdCollection _EntityIdsInModelSpace { get; set; }
 
        public EntityBlocks()
        {
            this._EntityIdsInModelSpace = new ObjectIdCollection();
        }
        public void ToWblock(Database _db, string _resultDwgName)
        {

            // The transaction is disposed without Commit, which aborts it, so the copies appended
            // below are not kept in the working drawing.
            using (Transaction _tr = _db.TransactionManager.StartTransaction())
            {

                // ToParent always removes its argument and queues copies only one nesting level
                // higher, so the loop ends.
                while (this.Count > 0)
                {
                    ToParent(this[0], _tr);
                }
                _db.Wblock(this._EntityIdsInModelSpace, Point3d.Origin).SaveAs(_resultDwgName, DwgVersion.AC1032);
            }
        }
        private void ToParent(EntityBlock _current, Transaction _tr)
        {
            // All serves as a loop whose delegate returns true, so every reference is visited.
            // Example: solid S in block B, B inserted twice into C, C once into model space: S
            // yields copies S1 and S2 in C, each queued with C's reference, and each later yields
            // one model-space copy.
            _current.BlockReferenceIds.All(delegate (ObjectId _brId) {

                using (BlockReference _br = (BlockReference)_tr.GetObject(_brId, OpenMode.ForRead))
                {
                    using (BlockTableRecord _owner = (BlockTableRecord)_tr.GetObject(_br.OwnerId, OpenMode.ForRead))
                    {
                        List<ObjectId> _EntityIdsInOwnerSpace = new List<ObjectId>();
                        _current.EntityIds.All(delegate (ObjectId _sId) {
                            // forceOpenOnLockedLayer lets solids on locked layers be copied too.
                            using (Entity _entityInBlock = (Entity)_tr.GetObject(_sId, OpenMode.ForWrite, false, true))
                            {
                                using (Entity _entityInBlock_Transformed = (Entity)_entityInBlock.Clone())
                                {
                                    // BlockTransform maps block coordinates into the owner's,
                                    // placing the copy where this reference shows it.
                                    _entityInBlock_Transformed.TransformBy(_br.BlockTransform);
                                    using (BlockTableRecord _btr_Owner = (BlockTableRecord)_tr.GetObject(_br.OwnerId, OpenMode.ForWrite))
                                    {
                                        _EntityIdsInOwnerSpace.Add(_btr_Owner.AppendEntity(_entityInBlock_Transformed));
                                        _tr.AddNewlyCreatedDBObject(_entityInBlock_Transformed, true);
                                    }
                                }
                            };
                            return true;
                        }
                        );
                        // Names are compared in upper case.
                        if (_owner.Name.ToUpper() != BlockTableRecord.ModelSpace.ToUpper())
                        {
                            EntityBlock _newEntityBlock = new EntityBlock();
                            _newEntityBlock.EntityIds = _EntityIdsInOwnerSpace;
                            foreach (ObjectId _brIdnew in _owner.GetBlockReferenceIds(true, true))
                            {
                                _newEntityBlock.BlockReferenceIds.Add(_brIdnew);
                            }
                            this.Add(_newEntityBlock);
                        }
                        else
                        {
                            // Removing twice is harmless, as List.Remove returns false once the
                            // item is gone.
                            this.Remove(_current);
                            _EntityIdsInOwnerSpace.ForEach(delegate(ObjectId _eid) {
                                _EntityIdsInModelSpace.Add(_eid);
                            });

                        }
                    }
                }
                return true;
            }
            );
            // Solids that stand directly in model space need no placement and are exported as they are.
            using (BlockTableRecord _space = (BlockTableRecord)_tr.GetObject(_tr.GetObject(_current.EntityIds[0], OpenMode.ForRead).OwnerId, OpenMode.ForRead))
            {
                if (_space.Name.ToUpper() == BlockTableRecord.ModelSpace.ToUpper())
                {
                    _current.EntityIds.ForEach(delegate (ObjectId _eid) {
                        _EntityIdsInModelSpace.Add(_eid);
                    });
                }
            }
            this.Remove(_current);
        }
    }
}
