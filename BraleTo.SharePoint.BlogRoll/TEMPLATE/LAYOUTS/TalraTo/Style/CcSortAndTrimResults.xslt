<?xml version="1.0" encoding="utf-8"?>
<!-- Sorts the search results by SortField (text or number, Ascending or Descending) and keeps the first PostCount. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="no" />
  <xsl:param name="SortField" select="'publisheddate'" />
  <xsl:param name="SortFieldDataType" select="'text'" />
  <xsl:param name="SortOrder" select="'Descending'" />
  <xsl:param name="PostCount" select="1000" />
  <xsl:variable name="order">
    <xsl:choose>
      <xsl:when test="$SortOrder = 'Ascending'">ascending</xsl:when>
      <xsl:otherwise>descending</xsl:otherwise>
    </xsl:choose>
  </xsl:variable>
  <xsl:template match="/documentelement">
    <documentelement>
      <xsl:for-each select="result">
        <xsl:sort select="*[name() = $SortField]" data-type="{$SortFieldDataType}" order="{$order}" />
        <xsl:if test="position() &lt;= $PostCount">
          <xsl:copy-of select="." />
        </xsl:if>
      </xsl:for-each>
    </documentelement>
  </xsl:template>
</xsl:stylesheet>
