/*
 * Generic page of query results: the Result list plus counters for page size, current page, page
 * count, total records, filtered records and a separate total count. The properties only store and
 * return values. Nothing here derives PageCount from the totals or checks that CurrentPage is in
 * range, so whoever fills a Page must keep the counts consistent with each other.
 */
using System.Collections.Generic;

namespace Quasaren.Minedex.PPT.Entity
{
    internal class Page<T>
    {
        private int pageSize;

        private int currentPage;

        private int pageCount;

        private int recordsTotal;

        private int recordsFiltered;


        private List<T> result;

        private int totalCount;

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public int CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }

        public int PageCount
        {
            get { return pageCount; }
            set { pageCount = value; }
        }

        public int RecordsTotal
        {
            get { return recordsTotal; }
            set { recordsTotal = value; }
        }

        public int RecordsFiltered
        {
            get { return recordsFiltered; }
            set { recordsFiltered = value; }
        }

        public int TotalCount
        {
            get { return totalCount; }
            set { totalCount = value; }
        }

        public List<T> Result
        {
            get { return result; }
            set { result = value; }
        }
    }
}
